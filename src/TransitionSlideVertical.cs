/*
 * Two slide transitions that differ only in direction. Each adds the new page to the stage, starts
 * it and sets the start and end y values for TransitionSlide. The new page begins off screen on
 * the side opposite to where the old page leaves.
 */
using UnityEngine;

public class TransitionSlideUp : TransitionSlide
{
	//---------------------------------------------------------------------------
	public TransitionSlideUp(Page fromPage, Page toPage, bool moveNewPageToBottom = false) : base(fromPage, toPage) 
	{
		FishMain.stagePages.AddChild(_toPage);
		FishMain.stagePages.HandleFacetsChanged();

		// When requested, the new page is moved behind the old one in drawing order.
		if (moveNewPageToBottom) _toPage.MoveToBack();

		_toPage.Start();

		_fromPageStartY = fromPage.y;
		// The old page travels one screen height, plus how far its bottom hangs below the screen,
		// plus how far the new page's top rises above it. The new page starts at the negated
		// distance, so both pages cover the same span.
		_fromPageEndY = Futile.screen.height + (-Futile.screen.halfHeight - _fromPage.bottomY) + (_toPage.topY - Futile.screen.halfHeight);
		
		_toPageStartY = -_fromPageEndY;
		_toPageEndY = toPage.y;

		_toPage.y = _toPageStartY;
	}
	
}

public class TransitionSlideDown : TransitionSlide
{
	//---------------------------------------------------------------------------
	public TransitionSlideDown(Page fromPage, Page toPage, bool moveNewPageToBottom = false) : base(fromPage, toPage) 
	{
		FishMain.stagePages.AddChild(_toPage);
		FishMain.stagePages.HandleFacetsChanged();

		if (moveNewPageToBottom) _toPage.MoveToBack();

		_toPage.Start();

		_fromPageStartY = fromPage.y;
		// Mirror of the upward case. The overhang terms come from the new page's bottom and the
		// old page's top.
		_fromPageEndY = -Futile.screen.height - (-Futile.screen.halfHeight - _toPage.bottomY) - (_fromPage.topY - Futile.screen.halfHeight);
		
		_toPageStartY = -_fromPageEndY;
		_toPageEndY = toPage.y;

		_toPage.y = _toPageStartY;
	}
	
}
