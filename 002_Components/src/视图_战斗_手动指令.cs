/*
 * Holds two spell names and two sprite strings as bindable properties. The class itself never
 * assigns them, and its lifecycle hooks do nothing.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class 视图_战斗_手动指令 : BaseViewModel<视图_战斗_手动指令>
{
    /// <summary>
    /// Names and sprites pair by suffix: SpellName1 goes with SpellSprite1, SpellName2 with
    /// SpellSprite2.
    /// </summary>
    private string _spellName1;

    public string SpellName1
    {
        get { return _spellName1; }
        set { SetProperty(ref _spellName1, value); }
    }

    private string _spellName2;

    public string SpellName2
    {
        get { return _spellName2; }
        set { SetProperty(ref _spellName2, value); }
    }

    private string _spellSprite1;

    public string SpellSprite1
    {
        get { return _spellSprite1; }
        set { SetProperty(ref _spellSprite1, value); }
    }

    private string _spellSprite2;

    public string SpellSprite2
    {
        get { return _spellSprite2; }
        set { SetProperty(ref _spellSprite2, value); }
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
    }

    protected override void OnHideFinished()
    {
    }
}
