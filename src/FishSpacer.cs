/// <summary>
/// An FSpacer whose four margins all start at Defines.GUI_SPACING instead of zero.
/// </summary>
public class FishSpacer : FSpacer
{
	public FishSpacer(FSpacerType type, bool unused) : base(type, unused)
	{
		marginLeft = Defines.GUI_SPACING;
		marginRight = Defines.GUI_SPACING;
		marginTop = Defines.GUI_SPACING;
		marginBottom = Defines.GUI_SPACING;
	}
}
