/*
 * Lays out power-up badges in two horizontal rows, choosing the set of badges by Defines.FREEMIUM.
 * Releasing a badge opens a purchase dialog for its shop item. Badge input is switched off while
 * the dialog is open and switched back on when it closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubPageShopPowerUps : SubPageShop
{
	private List<PowerUpBadge> _badges;

	//---------------------------------------------------------------------------
	public SubPageShopPowerUps() : base(360) 
	{
		_type = SubPageShopTypes.Powerups;

		// The capacity of 8 fits the larger, non-freemium set.
		_badges = new List<PowerUpBadge>(8);

		FishSpacer spacerTop = new FishSpacer(FSpacerType.Horizontal, false);
		spacerTop.spacing = Defines.GUI_SPACING;

		FishSpacer spacerBottom = new FishSpacer(FSpacerType.Horizontal, false);
		spacerBottom.spacing = Defines.GUI_SPACING;

		// Freemium shows six badges, three per row. The other build shows eight, four per row.
		if (Defines.FREEMIUM)
		{
			AddPowerUpBadge("magnet", spacerTop);
			AddPowerUpBadge("coin_bonus", spacerTop);
			AddPowerUpBadge("boost", spacerTop);
			AddPowerUpBadge("shield", spacerBottom);
			AddPowerUpBadge("spawn_rate", spacerBottom);
			AddPowerUpBadge("escape", spacerBottom);
		}
		else
		{
			AddPowerUpBadge("magnet", spacerTop);
			AddPowerUpBadge("coin_bonus", spacerTop);
			AddPowerUpBadge("boost", spacerTop);
			AddPowerUpBadge("shield", spacerTop);
			AddPowerUpBadge("shark", spacerBottom);
			AddPowerUpBadge("coins", spacerBottom);
			AddPowerUpBadge("head_start", spacerBottom);
			AddPowerUpBadge("escape", spacerBottom);
		}

		//Make all have the same width:
		float maxWidth = 0;
		foreach(PowerUpBadge badge in _badges)
		{
			if (badge.GetLabelWidth() > maxWidth) maxWidth = badge.GetLabelWidth();
		}

		foreach(PowerUpBadge badge in _badges)
		{
			badge.width = maxWidth + Defines.GUI_SPACING * 2;
		}

		spacerTop.UpdatePositions();
		spacerBottom.UpdatePositions();

		FSpacer mainSpacer = new FSpacer(FSpacerType.Vertical, false);
		// The negative spacing pulls the two rows slightly together.
		mainSpacer.spacing = -5;
		mainSpacer.AddChild(spacerTop);
		mainSpacer.AddChild(spacerBottom);

		mainSpacer.UpdatePositions();
		
		AddChild(mainSpacer);

		StartListening();
	}
	
	//---------------------------------------------------------------------------
	public override void Destroy()
	{
		for (int i = 0; i < _badges.Count; i++)
		{
			_badges[i].Destroy();
		}

		StopListening();
		base.Destroy();
	}
	
	//---------------------------------------------------------------------------
	private void StartListening()
	{
		for (int i = 0; i < _badges.Count; i++)
		{
			PowerUpBadge badge = _badges[i];
			badge.SignalRelease += HandleSignalRelease;
		}
	}
	
	//---------------------------------------------------------------------------
	private void StopListening()
	{
		for (int i = 0; i < _badges.Count; i++)
		{
			PowerUpBadge badge = _badges[i];
			badge.SignalRelease -= HandleSignalRelease;
		}
	}
	
	//---------------------------------------------------------------------------
	private void AddPowerUpBadge(string shopItemId, FSpacer spacer)
	{
		ShopItem item = ShopData.instance.GetShopItem(shopItemId);

		// The badge keeps the item's shopItemId, which HandleSignalRelease later passes to the
		// dialog.
		PowerUpBadge badge = new PowerUpBadge(item.shopItemId, item.element, TextManager.GetInstance().GetText(item.name), true);
		_badges.Add(badge);

		spacer.AddChild(badge);
	}
	
	//---------------------------------------------------------------------------
	private void HandleSignalRelease(PowerUpBadge powerUpBadge)
	{
		// A release is ignored while a dialog is already showing.
		if (_dialog == null)
		{
			StopListening();

			_dialog = new DialogShopItem(powerUpBadge.shopItemId);
			_dialog.DialogClosed += HandleDialogClosed;
			_dialog.Show(DialogAnimations.GrowShrinkAlpha);
			AddChild(_dialog);
			
			DoBuyDialogOpened();
		}
	}
	
	//---------------------------------------------------------------------------
	protected void HandleDialogClosed(Dialog dialog)
	{
		dialog.DialogClosed -= HandleDialogClosed; 
		dialog.RemoveFromContainer();
		// Clearing _dialog lets the next badge release open a new dialog.
		_dialog = null;
		
		DoBuyDialogClosed();

		StartListening();
	}
}
