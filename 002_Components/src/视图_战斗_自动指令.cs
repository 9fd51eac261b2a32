/*
 * Runs the automatic battle command. It keeps one saved command for the character and one for the
 * 武将 side, and SaveAction records each one during manual input. Once EnableAuto is called, a
 * coroutine resends the saved command. Every read or write picks its slot from
 * 战斗界面.Instance.inputStageTypeCode, so the same calls serve both input stages. Start creates both
 * slots, so it has to run before the other methods use them.
 */
using System.Collections;
using System.Collections.Generic;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// 视图_战斗_自动指令
/// </summary>
public class 视图_战斗_自动指令 : BindableMonoBehaviour
{
	/// <summary>
	/// Bindable record of one command to resend: display name, seat, instruction type, skill and
	/// prop ids, and a countdown in seconds. Its setters pass notifyChanged: false, so values are
	/// stored without raising change notifications.
	/// </summary>
	public class SavedAction : BindableObject
	{
		#region 属性 HasFunctionName

		public bool HasFunctionName
		{
			get { return _hasFunctionName; }
			set { SetProperty(ref _hasFunctionName, value, notifyChanged: false); }
		}

		private bool _hasFunctionName;

		#endregion
		
		#region 属性 FunctionName

		public string FunctionName
		{
			get { return _functionName; }
			set { SetProperty(ref _functionName, value, notifyChanged: false); }
		}

		/// <summary>
		/// Default display name, used until Start or SaveAction replaces it.
		/// </summary>
		private string _functionName = "物理攻击";

		#endregion

		#region 属性 RemainSecond

		public byte RemainSecond
		{
			get { return this._remainSecond; }
			set { this.SetProperty(ref this._remainSecond, value, notifyChanged: false); }
		}

		private byte _remainSecond;

		#endregion

		public CombatSeat Seat;
		public BattleInstructionType InstructionType;
		public byte SkillId;
		public short PropId;
	}

	public static 视图_战斗_自动指令 Instance;

	private void Awake()
	{
		Instance = this;
	}

	#region 属性 AnimalAction

	public SavedAction AnimalAction
	{
		get { return _animalAction; }
		set { SetProperty(ref _animalAction, value); }
	}

	private SavedAction _animalAction;

	#endregion

	#region 属性 CharacterAction

	public SavedAction CharacterAction
	{
		get { return _characterAction; }
		set { SetProperty(ref _characterAction, value); }
	}

	private SavedAction _characterAction;

	#endregion

	#region 属性 IsEnableAuto

	public bool IsEnableAuto
	{
		get { return _isEnableAuto; }
		set { SetProperty(ref _isEnableAuto, value); }
	}

	private bool _isEnableAuto;

	#endregion

	#region 属性 AnimalSprite

	public string AnimalSprite
	{
		get { return _animalSprite; }
		set { SetProperty(ref _animalSprite, value); }
	}

	private string _animalSprite;

	#endregion

	private void Start()
	{
		BindingHelper.AddSource("视图_战斗_自动指令", this);
		CharacterAction = new SavedAction();
		CharacterAction.InstructionType = BattleInstructionType.技能;
		// Without character meta, the character slot keeps the default name and skill id 0.
		if (HeroManager.CharacterMeta != null)
		{
			CharacterAction.SkillId = (byte)HeroManager.CharacterMeta.Skill2.Id;
			CharacterAction.FunctionName = HeroManager.CharacterMeta.Skill2.Name;
		}

		AnimalAction = new SavedAction();
		AnimalAction.InstructionType = BattleInstructionType.武将普通攻击;
	}

	public void EnableAuto()
	{
		// Stopping earlier coroutines keeps at most one CheckInput pending, so repeated calls do
		// not queue several sends.
		StopAllCoroutines();
		战斗界面.Instance.GoToNode("自动战斗");
		IsEnableAuto = true;
		StartCoroutine(CheckInput());
	}

	public void DisableAuto()
	{
		Debug.LogFormat("auto disabled");
		IsEnableAuto = false;
		// Cancels a pending CheckInput so nothing is sent after auto mode is switched off.
		StopAllCoroutines();
		AnimalAction.RemainSecond = 0;
		CharacterAction.RemainSecond = 0;
		// Returns to the manual input node for the current stage; for any other stage the node is
		// left as it is.
		if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.人物)
		{
			战斗界面.Instance.GoToNode("人物手动指令");
		}

		if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.武将)
		{
			战斗界面.Instance.GoToNode("武将手动指令");
		}
	}

	/// <summary>
	/// Sends the saved command once after a short delay and then ends. In the character stage,
	/// RemainSecond starts at 1, and the single loop pass waits one second and drops it to 0 before
	/// sending. In the 武将 stage it waits 0.2 s with no countdown. Any other stage sends nothing.
	/// </summary>
	private IEnumerator CheckInput()
	{
		if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.人物)
		{
			CharacterAction.RemainSecond = 1;
			for (int i = 0; i < 1; i++)
			{
				yield return new WaitForSeconds(1);
				CharacterAction.RemainSecond--;
			}

			战斗界面.Instance.SendAction(CharacterAction.FunctionName, CharacterAction.Seat,
				CharacterAction.InstructionType, CharacterAction.SkillId, CharacterAction.PropId,
				ObjectId.Empty);
		}
		else if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.武将)
		{
			AnimalAction.RemainSecond = 0;
			yield return new WaitForSeconds(0.2f);
			战斗界面.Instance.SendAction(AnimalAction.FunctionName, AnimalAction.Seat,
				AnimalAction.InstructionType, AnimalAction.SkillId, AnimalAction.PropId,
				ObjectId.Empty);
		}
	}

	/// <summary>
	/// Overwrites every field of the slot for the current stage; outside the two stages nothing is
	/// stored. HasFunctionName is false for a null or empty name, while FunctionName still takes
	/// that value.
	/// </summary>
	public void SaveAction(string displayName, CombatSeat seat, BattleInstructionType instructionType, byte skillId,
		short propId)
	{
		if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.人物)
		{
			CharacterAction.SkillId = skillId;
			CharacterAction.Seat = seat;
			CharacterAction.InstructionType = instructionType;
			CharacterAction.PropId = propId;
			CharacterAction.FunctionName = displayName;
			CharacterAction.HasFunctionName = !string.IsNullOrEmpty(displayName);
		}

		if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.武将)
		{
			AnimalAction.SkillId = skillId;
			AnimalAction.Seat = seat;
			AnimalAction.InstructionType = instructionType;
			AnimalAction.PropId = propId;
			AnimalAction.FunctionName = displayName;
			AnimalAction.HasFunctionName = !string.IsNullOrEmpty(displayName);
		}
	}
}
