/*
 * Sizes a full-screen shader texture in Awake and passes its material a rectangle in 0–1 texture
 * coordinates. The PointAt overloads convert an element or widget rect into those coordinates and
 * activate the object.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TutorialBlockScreen : MonoBehaviour
	{
		public UITexture texture;
	
		void Awake()
		{
			texture.width = Utils.GetWidth();
			texture.height = Utils.GetHeight();
			texture.material.SetFloat("_Aspect", texture.width / (float)texture.height);
			texture.MarkAsChanged();
		}
		
		public void PointAt(TutorialElement element)
		{
			PointAt(element.GetSprite());
		}
		
		public void PointAt(UIWidget widget)
		{
			Rect spriteRect = Utils.GetWidgetRect(widget);
			Rect backgroundRect = Utils.GetWidgetRect(texture);
	
        	// Normalizes against the background: a 100-wide sprite starting 200 px right of a
        	// 1000-wide background's left edge gives x from 0.2 to 0.3.
        	Vector2 leftDown = new Vector2((spriteRect.xMin - backgroundRect.xMin) / backgroundRect.width, (spriteRect.yMin - backgroundRect.yMin) / backgroundRect.height);
        	Vector2 rightUp = new Vector2((spriteRect.xMax - backgroundRect.xMin) / backgroundRect.width, (spriteRect.yMax - backgroundRect.yMin) / backgroundRect.height);
			
			PointAt(leftDown, rightUp);
		}
		
		public void PointAt(Vector2 leftDown, Vector2 rightUp)
		{
			texture.material.SetVector("_Vector", new Vector4(leftDown.x, leftDown.y, rightUp.x, rightUp.y));
			texture.MarkAsChanged();
			
			gameObject.SetActive(true);
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
