using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the aide's one-time messages (approval warnings and the farewell) when their conditions are met.
/// </summary>
public class MessageManager : MonoBehaviour
{
	#region Types

	// The one-time messages; the session keeps one TutorialState per name, in this order.
	public enum Tutorial
	{
		ApprovalLow,
		ApprovalZero,
		SoLong
	}

	#endregion

	#region Hooks

	private void Start()
	{
		Game.instance.session.onApprovalRatingChanged += HandleApprovalRatingChanged;
		Game.instance.onTurnStarted += HandleTurnStarted;
	}

	private void OnDestroy()
	{
		Game.instance.session.onApprovalRatingChanged -= HandleApprovalRatingChanged;
		Game.instance.onTurnStarted -= HandleTurnStarted;
	}

	#endregion

	#region Handlers

	// Warns once when approval falls under the low threshold, and once under the zero threshold.
	private void HandleApprovalRatingChanged(float previous, float current, bool showEffect)
	{
		if(ViewManager.instance.GetView<AideView>() == null)
		{
			return;
		}

		Settings.General settings = SettingsManager.instance.settings.generalSettings;
		List<string> keys = new List<string>();

		if(current < settings.lowApprovalTutorialThreshold * settings.maxApprovalRating && Complete(Tutorial.ApprovalLow))
		{
			keys.Add("Aide_ApprovalLow");
		}

		if(current < settings.zeroApprovalMessageThreshold * settings.maxApprovalRating && Complete(Tutorial.ApprovalZero))
		{
			keys.Add("Aide_ApprovalZero");
		}

		if(keys.Count > 0)
		{
			ShowMessage(keys.ToArray(), AideView.Expression.Disappointed);
		}
	}

	// Says farewell once when the farewell turn starts, good or bad by the approval rating.
	private void HandleTurnStarted()
	{
		GameSession session = Game.instance.session;
		Settings settings = SettingsManager.instance.settings;

		if(ViewManager.instance.GetView<AideView>() == null)
		{
			return;
		}

		if(settings.turns[session.currentTurn].congressType != Settings.Turn.CongressType.Farewell || !Complete(Tutorial.SoLong))
		{
			return;
		}

		if(session.approvalRating >= settings.generalSettings.soLongApprovalThreshold * settings.generalSettings.maxApprovalRating)
		{
			ShowMessage(new string[] { "Aide_SoLong" }, AideView.Expression.Neutral);
		}
		else
		{
			ShowMessage(new string[] { "Aide_SoLongBad" }, AideView.Expression.Disappointed);
		}
	}

	#endregion

	#region Private functions

	// Marks the tutorial completed; returns false if it already was.
	private bool Complete(Tutorial tutorial)
	{
		TutorialState state = Game.instance.session.GetTutorial(tutorial);
		if(state.isCompleted)
		{
			return false;
		}

		state.isCompleted = true;
		return true;
	}

	private void ShowMessage(string[] keys, AideView.Expression expression)
	{
		AideView.BaseMessage message = new AideView.TextMessage(keys);
		message.expression = expression;
		ViewManager.instance.GetView<AideView>().Show(message);
	}

	#endregion
}
