/*
 * Shows a lazily created singleton arrow that glides toward a point on a target UI widget and
 * turns toward it. PointAt stores the target and pivot, lifts the arrow's panel one depth above
 * the target's panel, picks the UI camera and fades the arrow in. Update then eases position and
 * rotation each frame, and Hide fades the arrow out. The camera is chosen by layer: Overlay when a
 * ScreensManager exists, HUD otherwise.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TutorialArrow : MonoBehaviour, ITutorialEntity
	{
		private const float ARROW_INITIAL_ANGLE = 90;
		private const float ARROW_POSITION_DAMPING = 10;
		private const float ARROW_ROTATION_DAMPING = 7;
			
		private const string PREFAB_PATH = "GUI/Common/Prefabs/TutorialArrow";
		
		private static	TutorialArrow	_instance;
		public	static	TutorialArrow	Instance
		{
			get { 
				if (_instance == null)
				{
					GameObject go = Utils.LoadAndInstantiate(PREFAB_PATH);
					Utils.PlaceUnderAndApplyLayer(go, GetMainUICamera().transform);
					_instance = go.GetComponent<TutorialArrow>();
				}
				
				return _instance;
			}
		}
		
		public Transform RotateTransform;
		
		private UIPanel	_panel;
		private	Zenmetor.UIAnimation.UIAnimationAlphaPanel	_alphaAnimation;
		private UICamera _camera;

		private Transform _transform;
		private UIWidget _target;
		private UIWidget.Pivot _pivot;
		

		public void PointAt(TutorialElement element, UIWidget.Pivot pivot)
		{
			PointAt(element.GetSpriteRect(), pivot);
		}

		public void PointAtCenter(UIWidget widget)
		{
			PointAt(widget, UIWidget.Pivot.Center);
		}
		
		public void PointAt(UIWidget widget, UIWidget.Pivot pivot)
		{		
			_target = widget;
			_pivot = pivot;
			
			_panel.depth = GetArrowDepth(widget);
			_camera = GetMainUICamera();
			
			Show();
		}
		
		public void Hide()
		{
			// Fades from the current alpha to 0 and deactivates the object only once the fade
			// finishes.
			_alphaAnimation.Setup(_panel.alpha, 0, 0, 0.3f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear);
			_alphaAnimation.onFinish = delegate() { 
				gameObject.SetActive(false);
			};
			_alphaAnimation.Play();
		}

		void Awake()
		{
			_camera = GetMainUICamera();
			
			_panel = gameObject.GetComponent<UIPanel>();
			_panel.alpha = 0;
			_transform = transform;
			
			_alphaAnimation = gameObject.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationAlphaPanel>();
		}
		
		void Update()
		{
			if(_target == null)
				return;
			
			Vector2 pointPos = GetPointPos(Utils.GetWidgetRect(_target), _pivot);
			
			// Lerping by deltaTime times 10 covers about a sixth of the remaining distance per
			// frame at 60 fps (1/60 × 10 ≈ 0.17), so the motion slows as it nears the point.
			_transform.position = Vector3.Lerp(_transform.position, (Vector3)pointPos, RealTime.deltaTime * ARROW_POSITION_DAMPING);
			
			Vector3 viewportPos = _camera.camera.WorldToViewportPoint(_transform.position);
			float viewportPosX = viewportPos.x;
			float target = Mathf.LerpAngle(RotateTransform.localEulerAngles.z, PivotToAngle(_pivot, viewportPosX), RealTime.deltaTime * ARROW_ROTATION_DAMPING);
			RotateTransform.localEulerAngles = new Vector3(0, 0, target);
		}
		
		public void Activate()
		{
		}
		
		public void Deactivate()
		{
		}
		
		private void Show()
		{
			gameObject.SetActive(true);
			_alphaAnimation.Setup(_panel.alpha, 1, 0, 0.3f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear);
			// Clears the deactivate callback that a pending Hide may have set, so the fade-in is
			// not ended by deactivation.
			_alphaAnimation.onFinish = null;
			_alphaAnimation.Play();
		}
		
		private static int GetArrowDepth(UIWidget widget)
		{
			// When the widget has no cached panel, the depth comes from the nearest UIPanel found
			// from its transform; the +1 draws the arrow above the target.
			return (widget.panel != null ? widget.panel.depth : UIPanel.Find(widget.cachedTransform).depth) + 1;			
		}
		
		private static Vector2 GetPointPos(Rect rect, UIWidget.Pivot pivot)
		{
			Vector2 point = Vector2.zero;
			switch(pivot)
			{
				case UIWidget.Pivot.TopLeft:
					point = new Vector2(rect.xMin, rect.yMax);
					break;
				
				case UIWidget.Pivot.Top:
					point = new Vector2(rect.center.x, rect.yMax);
					break;
				
				case UIWidget.Pivot.TopRight:
					point = new Vector2(rect.xMax, rect.yMax);
					break;
					
				case UIWidget.Pivot.BottomLeft:
					point = new Vector2(rect.xMin, rect.yMin);
					break;
					
				case UIWidget.Pivot.BottomRight:
					point = new Vector2(rect.xMax, rect.yMin);
					break;

				case UIWidget.Pivot.Center:
					// Center points at the top middle of the rect, not its centre; pivots not
					// listed here, such as Left or Bottom, give (0,0).
					point = new Vector2((rect.xMin + rect.xMax) / 2.0f, rect.yMax);
					break;
			}
			
			return point;
		}
		
		private static float PivotToAngle(UIWidget.Pivot pivot, float arrowViewportPosX)
		{
			pivot = UpdateCenterPivot(pivot, arrowViewportPosX);
			
			// NGUI pivot offsets run from 0 to 1, so after subtracting 0.5, TopLeft gives (-0.5,
			// 0.5); Atan2(-0.5, 0.5) is -45°, and subtracting 90 gives -135°.
			Vector2 offset = NGUIMath.GetPivotOffset(pivot);
			offset.x -= 0.5f;
			offset.y -= 0.5f;
			
			return Mathf.Atan2(-offset.y, -offset.x) * Mathf.Rad2Deg - ARROW_INITIAL_ANGLE;
		}
		
		private static UICamera GetMainUICamera()
		{
			string targetCameraLayer;
			
			// Если есть, скорей всего находимся на Плее, значит нам нужна камера Оверлея и Демо
			if (ScreensManager.Exists()) 
			{
				targetCameraLayer = "Overlay";
			}
			else // Иначе, скорей всего находимся на HUD, значит нам нужна камера HUD
			{
				targetCameraLayer = "HUD";
			}

			int layer = LayerMask.NameToLayer(targetCameraLayer);
			foreach (UICamera cam in UICamera.list)
			{
				if (cam.gameObject.layer == layer)
				{
					return cam;
				}
			}

			return null;
		}
		
		private static UIWidget.Pivot UpdateCenterPivot(UIWidget.Pivot pivot, float arrowViewportPosX)
		{
			if(pivot == UIWidget.Pivot.Center)
			{
				// An arrow in the left half of the viewport is angled as for TopRight, and one at
				// 0.5 or beyond as for TopLeft.
				if(arrowViewportPosX < 0.5f)
					pivot = UIWidget.Pivot.TopRight;
				else
					pivot = UIWidget.Pivot.TopLeft;
			}
			
			return pivot;
		}
	}
}
