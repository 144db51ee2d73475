// Part of the NGUI replacement: sprites and textures, and the atlas and font assets they name.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get; set; }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }

	// The game's own addition to the sprite: changes the sprite; the size stays (the atlas holds no sprite sizes).
	public void SetSpriteAndResize(string name) => spriteName = name;
}

public class UITexture : UIWidget
{
	[SerializeField] Material mMaterial;
	[SerializeField] Shader mShader;

	public Texture mainTexture { get; set; }

	// A texture without a material of its own gets a placeholder one, so that callers can set its shader values.
	public Material material
	{
		get
		{
			if (mMaterial == null) mMaterial = new Material(Shader.Find("Unlit/Transparent Colored")) { name = "UITexture placeholder" };
			return mMaterial;
		}
		set
		{
			mMaterial = value;
			MarkAsChanged();
		}
	}

	public Shader shader { get { return mShader != null ? mShader : (mMaterial != null ? mMaterial.shader : null); } set { mShader = value; MarkAsChanged(); } }
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
	public UIAtlas atlas;
}
