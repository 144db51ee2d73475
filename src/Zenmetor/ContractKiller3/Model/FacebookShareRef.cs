/*
 * Holds one share post's settings: ids and types, localizable title and description, image URL,
 * and photo, feed and enabled flags.
 */
namespace Zenmetor.ContractKiller3.Model
{
  public class FacebookShareRef : EntityRef
  {
    public string post_id;
    public string action_type;
    public string object_type;

    [LocalizableField]
    public string lid_object_title;

    [LocalizableField]
    public string lid_object_description;

    public string object_image_url;
    public bool post_as_photo;

    public bool feed_post;
    public bool enabled;
  }
}
