using System;
using UnityEngine;

/// <summary>
/// Shop page for up to three active challenges; each one not yet completed gets a skip button paid
/// for in pearls.
/// </summary>
public class SubPageShopChallenges : SubPageShop
{
	private ChallengeMarker[] _challengeMarkers;
	private FButton[] _challengeSkipButtons;
	
	//---------------------------------------------------------------------------
	public SubPageShopChallenges() : base(360) 
	{
		_type = SubPageShopTypes.Challenges;

		FishSpacer spacer = new FishSpacer(FSpacerType.Vertical, false);
		spacer.marginLeft *= 3;
		spacer.marginRight *= 3;
		AddChild(spacer);

		int amount = 3;

		// Indexed by active-challenge slot; a slot with no challenge stays null here and in
		// _challengeSkipButtons.
		_challengeMarkers = new ChallengeMarker[amount];
		for (int i = 0; i < amount; i++)
		{
			Challenge challenge = Challenges.instance.GetActiveChallenge(i);

			if (challenge != null)
			{
				_challengeMarkers[i] = new ChallengeMarker(challenge, false, true);
				_challengeMarkers[i].badge.AddStars();
				_challengeMarkers[i].SetState(ChallengeMarkerStates.Idle_Full);
				spacer.AddChild(_challengeMarkers[i]);
			}
		}

		spacer.UpdatePositions();

		_challengeSkipButtons = new FButton[amount];
		for (int i = 0; i < amount; i++)
		{
			Challenge challenge = Challenges.instance.GetActiveChallenge(i);
			if (challenge != null && challenge.completed == false)
			{
				// A button is only made where the loop above also made a marker, since both loops
				// skip the same empty slots.
				_challengeSkipButtons[i] = new FButtonScale("Button_Red_Small", 10);
				_challengeSkipButtons[i].scale = 0.8f;
				_challengeSkipButtons[i].AddLabel("Font_Small", TextManager.GetInstance().GetText("STORE_SKIP"), Defines.HEADER_TEXT_COLOR);
				_challengeSkipButtons[i].x = _challengeMarkers[i].x + _challengeMarkers[i].width * 0.5f - _challengeSkipButtons[i].sprite.width * 0.5f;
				_challengeSkipButtons[i].y = _challengeMarkers[i].y + _challengeMarkers[i].height * 0.5f - _challengeSkipButtons[i].sprite.height * 0.65f;
				spacer.AddStaticChild(_challengeSkipButtons[i]);
			}
		}

		StartListening();
	}
	
	//---------------------------------------------------------------------------
	public override void Destroy()
	{
		StopListening();
		base.Destroy();
	}
	
	//---------------------------------------------------------------------------
	private void StartListening()
	{
		for (int i = 0; i < _challengeSkipButtons.Length; i++)
		{
			if (_challengeSkipButtons[i] != null)
			{
				_challengeSkipButtons[i].SignalRelease += HandleButtonReleased;
			}
		}
	}
	
	//---------------------------------------------------------------------------
	private void StopListening()
	{
		for (int i = 0; i < _challengeSkipButtons.Length; i++)
		{
			if (_challengeSkipButtons[i] != null)
			{
				_challengeSkipButtons[i].SignalRelease -= HandleButtonReleased;
			}
		}
	}
	
	//---------------------------------------------------------------------------
	private void HandleButtonReleased(FButton button)
	{
		// No skip button reacts while the dialog is open; HandleDialogClosed re-attaches them.
		StopListening();

		int idx = 0;
		for (int i = 0; i < _challengeSkipButtons.Length; i++)
		{
			if (button == _challengeSkipButtons[i])
			{
				idx = i;

				break;
			}
		}

		_dialog = new DialogChallengeSkip(idx);
		_dialog.DialogClosed += HandleDialogClosed;
		_dialog.Show(DialogAnimations.GrowShrinkAlpha);
		AddChild(_dialog);
		
		DoBuyDialogOpened();
	}
	
	//---------------------------------------------------------------------------
	protected void HandleDialogClosed(Dialog dialog)
	{
		if (dialog.dialogId.Equals("DialogChallengeSkip") && dialog.lastPressedButtonData.Equals("YES"))
		{
			DialogChallengeSkip skipDialog = dialog as DialogChallengeSkip;
			
			int idx = skipDialog.challengeIdx;

			Challenge challenge = Challenges.instance.GetActiveChallenge(idx);
			
			if (challenge != null)
			{
				// The price scales with difficulty, e.g. difficulty 3 costs 3 ×
				// CHALLENGE_SKIP_PRICE pearls.
				int pearlsNeeded = challenge.difficulty * Defines.CHALLENGE_SKIP_PRICE;
				
				if (Stats.instance.pearlsBalance >= pearlsNeeded)
				{
					// The balance check above keeps the balance from dropping below zero when
					// subtracting as uint.
					Stats.instance.pearlsBalance -= (uint)pearlsNeeded;
					Stats.instance.pearlsSpend += (uint)pearlsNeeded;
					Stats.instance.Save();
					
					SoundPlayer.instance.PlaySound("Buy_Load");
					SoundPlayer.instance.PlaySoundDelayed("Buy", 0.5f);

					Challenges.instance.ClearChallenge(idx);
			
					_challengeMarkers[idx].SetState(ChallengeMarkerStates.Filling);
					Go.to(_challengeSkipButtons[idx], 0.2f, new TweenConfig().floatProp("scale", 0).setEaseType(EaseType.BackIn));
					// Nulling the slot keeps StartListening and StopListening from touching this
					// button again.
					_challengeSkipButtons[idx] = null;
				}
				else
				{
					Bank.instance.OpenBankDialog(TextManager.GetInstance().GetText("STORE_NOT_ENOUGH_PEARLS_SKIP_CHALLENGE"), BankMode.Pearls_Only);
				}
			}
		}
		
		// Cleanup runs on every close, whether or not YES was pressed.
		dialog.DialogClosed -= HandleDialogClosed; 
		dialog.RemoveFromContainer();
		_dialog = null;
		
		DoBuyDialogClosed();
		
		StartListening();
	}
}
