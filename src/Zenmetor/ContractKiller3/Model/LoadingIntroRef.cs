/*
 * Holds one intro text line with its tag, speaker and order.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class LoadingIntroRef : EntityRef
	{
	  public string tag;
    [LocalizableField]
    public string lid_text;
    public LoadingIntroSpeaker speaker;
    public int order;
	}

}
