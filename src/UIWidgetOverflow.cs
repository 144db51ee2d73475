/*
 * Fits one other widget into this widget's rectangle. Awake picks the target widget when none is
 * assigned. Overflow() then moves the target onto this widget's position and rescales it by the
 * ratio of the two world-space sizes. The overflow mode decides which axes take that ratio.
 */
using UnityEngine;

public class UIWidgetOverflow : UIWidget
{
    public OverflowType overflow;
    public UIWidget shrinkWidget;

    /// <summary>
    /// With no widget assigned, the first UIWidget other than this one found in this object's
    /// hierarchy, inactive ones included, is used.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if(shrinkWidget == null)
        {
            FindWidget(gameObject);
        }
    }

    public void FindWidget(GameObject go)
	{
		if(go != null)
		{
            // GetComponentsInChildren also returns components on this object itself, so this
            // widget is filtered out to keep it from choosing itself.
            UIWidget[] widgets = System.Array.FindAll(go.GetComponentsInChildren<UIWidget>(true), w => w != this);
			if(widgets.Length > 0)
			{
                shrinkWidget = widgets[0];
			}
		}
	}

	public void Overflow()
	{
        if (shrinkWidget != null)
		{
            shrinkWidget.transform.position = transform.position;
            Shrink(shrinkWidget);
		}
    }

    private void Shrink(UIWidget widget)
    {
		float widthCoeff; 
		float heightCoeff;

		// Multiplying by lossyScale compares world-space sizes, so the result holds whatever
		// scales the parents of either widget have.
		float parentWidth = transform.lossyScale.x * width;
		float parentHeight = transform.lossyScale.y * height;

		float widgetWidth = widget.transform.lossyScale.x * widget.width;
		float widgetHeight = widget.transform.lossyScale.y * widget.height;

		widthCoeff = parentWidth / widgetWidth;
		heightCoeff = parentHeight / widgetHeight;

		// Shrink scales each axis by its own ratio, which can stretch the content. ResizeWidth
		// scales only x, and ResizeHeight scales only y. ResizeRect uses the smaller ratio on both
		// axes to keep the aspect: a 200x100 rect with a 400x100 widget gives 0.5 and 1, so both
		// become 0.5.
		switch (overflow)
        {
            case OverflowType.Shrink:
                break;
            case OverflowType.ResizeWidth:
                heightCoeff = 1;
                break;
            case OverflowType.ResizeHeight:
                widthCoeff = 1;
                break;
            case OverflowType.ResizeRect:
                heightCoeff = Mathf.Min(widthCoeff, heightCoeff);
                widthCoeff = heightCoeff;
                break;
        }

		// The ratios multiply the current local scale, so a second call with unchanged sizes gives
		// ratios of 1 and changes nothing. Z keeps its value.
		widget.transform.SetLocalScale(
            widget.transform.localScale.x * widthCoeff,
            widget.transform.localScale.y * heightCoeff,
            widget.transform.localScale.z);
	}

	public enum OverflowType
	{
		Shrink,
		ResizeHeight,
		ResizeWidth,
		ResizeRect
	}
}
