/*
 * Button hook that passes its configured BattleInstruction and BiOwner to 战斗界面.Instance.SetBI on
 * each click.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BattleInstructionSetter : MonoBehaviour
{
    public BiOwner Owner;
    public BattleInstruction BI;
    private Button btn;

    void Awake()
    {
        btn = GetComponent<Button>();
        // RequireComponent ensures GetComponent finds a Button here.
        btn.onClick.AddListener(SetInstructionType);
    }

    void SetInstructionType()
    {
        战斗界面.Instance.SetBI(BI, Owner);
    }
}
