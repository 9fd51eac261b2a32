/*
 * Test screen for spell effects; on Start it registers for binding and builds one clickable row
 * per name in SpellList. Clicking a row loads the Addressables prefab whose path is a fixed folder
 * prefix, the name and ".prefab". The prefab is instantiated under Character at the character's
 * position, and its BattleSpell is fired once. NextEffect and LastEffect step EffectIndex through
 * Effects, destroying _effectGameObject first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Peppermint.DataBinding;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


/// <summary>
/// 战斗特效测试界面，目前只用来测试单次播放的特效，AOE特效需要开发者在场景手动播放。
/// </summary>
public class SpellDebuggerViewModel : BindableMonoBehaviour
{
    
    /// <summary>
    /// One row per SpellList entry, built once in Start.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    public List<string> SpellList;
    public CharacterModelBox Character;
    public GameObject[] Effects;
    public int EffectIndex;
    
    private GameObject _effectGameObject;
    
    void Start()
    {
        BindingHelper.AddSource("SpellDebuggerViewModel",this); 
        //需要显示，加载的技能
        foreach (var spell in SpellList)
        {
            var vm = new ItemViewModel(spell);
            // The lambda captures this iteration's vm, so each row loads its own effect name.
            vm.ClickCommand = new DelegateCommand(()=>OnClick(vm));
            ViewModelList.Add(vm);
        }
    }
    
    public class ItemViewModel : BindableObject
    {
        public ItemViewModel(string name)
        {
            EffectName = name;
        }
        
        private ICommand  _clickCommand;
        private string _effectName;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        public string EffectName
        {
            get => _effectName;
            set => SetProperty(ref _effectName, value);
        }
    }

    /// <summary>
    /// 点击技能后的执行
    /// </summary>
    /// <param name="vm"></param>
    void OnClick(ItemViewModel vm)
    {
        Debug.LogFormat("you clicked " +vm.EffectName);
        StartCoroutine(StartLoad(vm.EffectName));
    }

    IEnumerator StartLoad(string effectName)
    {
        var asyncHandler = Addressables.InstantiateAsync("技能特效/" + effectName + ".prefab",
            Character.transform.position, Quaternion.identity, Character.transform);
        // Waits for the load to finish; a failed load ends the coroutine without reading Result.
        yield return asyncHandler;
        if(asyncHandler.Status != AsyncOperationStatus.Succeeded)
        {
            yield break;
        }
        var obj = asyncHandler.Result;
        // Places the effect 2 units back along the parent's local z from the character's origin.
        obj.transform.localPosition = new Vector3(0,0,-2);
        
        var spellScript = obj.GetComponent<BattleSpell>();
        //播放单体技能，执行一次
        spellScript.OnTrigger(()=>
        {
                Debug.LogFormat("执行完毕");
        });
    }
    
    /// <summary>
    /// 下一个特效
    /// </summary>
    public void NextEffect()
    {
        Destroy(_effectGameObject);
        EffectIndex++;
        // Wraps to 0 after the last entry; with 3 effects, index 2 becomes 0.
        if (EffectIndex > Effects.Length - 1)
        {
            EffectIndex = 0;
        }
    }
    
    /// <summary>
    /// 上一个特效
    /// </summary>
    public void LastEffect()
    {
        Destroy(_effectGameObject);
        EffectIndex--;
        // Clamps at 0 rather than wrapping; stepping back from 1 or 0 gives 0.
        if (EffectIndex <= 0)
        {
            EffectIndex = 0;
        }
    }
}
