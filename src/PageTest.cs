/*
 * A bare test page that shows a label and returns to the title page on Escape.
 */
using UnityEngine;

public class PageTest : Page
{
	public PageTest() : base(PageTypes.PageTest)
	{
	}

	public override void Start()
	{
		AddChild(new FLabel("Font", "PageTest"));

		base.Start();
	}

	public override void HandleUpdate()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			FishMain.instance.GoToPage(PageTypes.TitlePage);
		}
	}
}
