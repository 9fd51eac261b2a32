/*
 * Keeps a table of BattleSpell templates found among this object's children, active or not, keyed
 * by EffectTypeCode, and spawns copies on request. ShowAoeById places a copy at a given position
 * and rotation under a given parent. ShowSingleById places a copy on a CharacterModelBox and moves
 * it to the box's Footer or Header when the template asks for that. Both return false when the
 * code is unknown or the copy lacks a BattleSpell, and true otherwise. Instance is set in Awake,
 * so callers must run after it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellManager: MonoBehaviour
{
    public static SpellManager Instance;
    /// <summary>
    /// Holds one template per byte code; the first template found for a code is the one kept.
    /// </summary>
    public readonly Dictionary<byte, BattleSpell> SpellDic = new Dictionary<byte, BattleSpell>();
    private void Awake()
    {
        Instance = this;
        // Resolves to a SpellManager on this same object, whose children are then searched.
        var manager = gameObject.GetComponent<SpellManager>();
        // Passing true includes inactive children, so templates can sit hidden in the scene.
        var spells = manager.GetComponentsInChildren<BattleSpell>(true);
        foreach (var spell in spells)
        {
            // A later template with a code already in the table is logged and skipped, and the
            // first one stays registered.
            if (SpellDic.ContainsKey(spell.EffectTypeCode))
            {
                Debug.LogErrorFormat("错误的特效{0},{1}", spell.EffectTypeCode, spell.name);
            }
            else
            {
                SpellDic.Add(spell.EffectTypeCode, spell);
            }
        }
        Debug.LogFormat("共加载了{0}个战斗特效", SpellDic.Count);
    }

    public List<BattleSpell.BattleBuff> Buffs;

    //加载AOE特效
    public bool ShowAoeById(byte effectType,Vector3 position,Vector3 rotation, Transform spellTransform, out BattleSpell battleSpell)
    {
        battleSpell = null;
        // An unknown code returns false without logging, with battleSpell left null.
        if(!SpellDic.TryGetValue(effectType, out var spell))
        {
            return false;
        }
        if(spell == null)
        {
            Debug.LogErrorFormat("战斗特效 {0} 不存在", effectType);
            return false;
        }

        // Clones the template with the given Euler rotation, parented to spellTransform.
        var spellEffect = Instantiate(spell.gameObject, position, Quaternion.Euler(rotation), spellTransform);
        if(spellEffect == null)
        {
            Debug.LogErrorFormat("战斗特效 {0} 创建失败", effectType);
            return false;
        }
        Debug.LogFormat("will show AOE {0},{1}", spell.EffectName, spellEffect.transform.name);
        // Activated explicitly, because a clone of an inactive template starts inactive.
        spellEffect.SetActive(true);
        battleSpell = spellEffect.GetComponent<BattleSpell>();
        if (battleSpell == null)
        {
            Debug.LogErrorFormat("战斗特效 {0} 组件不存在", effectType);
            return false;
        }
        return true;
    }

    /// <summary>
    /// 加载单体技能特效
    /// </summary>
    /// <param name="effectType"></param>
    /// <param name="modelBox"></param>
    /// <param name="battleSpell"></param>
    /// <returns></returns>
    public bool ShowSingleById(byte effectType, CharacterModelBox modelBox, out BattleSpell battleSpell)
    {
        battleSpell = null;
        if(!SpellDic.TryGetValue(effectType, out var spell))
        {
            return false;
        }
        if(spell == null)
        {
            Debug.LogErrorFormat("战斗特效 {0} 不存在", effectType);
            return false;
        }
        // Spawns at the box's position with zero rotation, parented to the box.
        var spellEffect = Instantiate(spell.gameObject, modelBox.transform.position, Quaternion.Euler(new Vector3(0f,0f,0f)), modelBox.transform);
        if(spellEffect == null)
        {
            Debug.LogErrorFormat("战斗特效 {0} 创建失败", effectType);
            return false;
        }
        spellEffect.SetActive(true);
        battleSpell = spellEffect.GetComponent<BattleSpell>();

        if (battleSpell == null)
        {
            Debug.LogErrorFormat("战斗特效 {0} 组件不存在", effectType);
            return false;
        }

        //将特效生成在下标
        if (spell.EffectPart == BattleSpell.EffectPartType.Footer)
        {
            spellEffect.transform.position = modelBox.Footer.position;
        }//将特效生成在头部
        else if (spell.EffectPart  == BattleSpell.EffectPartType.Header)
        {
            spellEffect.transform.position = modelBox.Header.position;
        }

        return true;
    }
}
