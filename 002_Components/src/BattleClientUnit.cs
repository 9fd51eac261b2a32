/*
 * Holds per-character battle state on a scene object: its battle id, model box and model, seat, hp
 * and mp, and its buffs. Awake takes the model box from the same object and records the starting
 * local position; Setup later overwrites these from battle data, and ResetPosition returns the
 * model box to that position. Effects spawned by 暴击 are tracked in buffGameObjectList, which both
 * the Buffs setter and OnDestroy destroy. BattleClientUnitSnapshot carries the same unit state as
 * a network data contract, and ClientUnitBuff holds one buff's spawned objects.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using MongoDB.Bson;
using UnityEngine;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;

/// <summary>
/// 挂在战斗人物上面
/// </summary>    
public class BattleClientUnit1 : MonoBehaviour
{
    /// <summary>
    /// 战斗者的角色ID
    /// </summary>
    public BattleUnitId BattleUnitId;
    /// <summary>
    /// 关联的模型盒
    /// </summary>
    public CharacterModelBox ModelBox;
    /// <summary>
    /// 模型
    /// </summary>
    [HideInInspector]
    public CharacterModel Model;

    /// <summary>
    /// 初始位置,为了方便执行器复位
    /// </summary>
    [HideInInspector]
    public Vector3 LocalOriginalPosition;


    public CombatSeat Seat;//关联座位

    private BoxCollider coll;

    private int hp;
    private int mp;


    public int Hp
    {
        get { return hp; }
        set { hp = value; 
        
        
        }
    }


    public int Mp
    {
        get { return mp; }
        set {mp= value; }
    }

    /// <summary>
    /// Keys and values are both bytes; the setter swaps the whole dictionary reference rather than
    /// merging.
    /// </summary>
    private Dictionary<byte, byte> buffs = new Dictionary<byte, byte>();


    private List<GameObject> buffGameObjectList = new List<GameObject>();

    /// <summary>
    /// Assigning Buffs destroys every tracked effect object and every 灼烧 instance, so each new buff
    /// set starts from a scene without the previous visuals.
    /// </summary>
    public Dictionary<byte, byte> Buffs
    {

        get { return buffs; }
        set { buffs = value;

            //清空游戏对象状态对象
            foreach (var gameObject in buffGameObjectList)
            {
                Destroy(gameObject);
            }

            {
                                              
                if (灼烧.BuffInstance != null)
                {
                   
                    // ToList iterates over a copy, because removing from BuffInstance while
                    // enumerating it directly would throw InvalidOperationException.
                    foreach (GameObject item in 灼烧.BuffInstance.ToList())
                    {
                        Destroy(item);
                        灼烧.BuffInstance.Remove(item);
                    }                   
                }
               
                

            }
        }
    }
    public ClientUnitBuff 灼烧 = new ClientUnitBuff();

    /// <summary>
    /// The prefab loads asynchronously, so the effect appears only when Completed fires, which is
    /// after this method has returned.
    /// </summary>
    public void 暴击()
    {
        //被雪殇暴击
        var hdlt = Addressables.LoadAssetAsync<GameObject>("特效/暴击.prefab");

        hdlt.Completed += (AsyncOperationHandle<GameObject> obj) =>
       {
           var eHarm = obj.Result;

           // Parenting under the model box header keeps the effect on the character; the local
           // position then places it 0.6 units above the header, using the prefab's own rotation
           // as the local rotation.
           var bufi = Object.Instantiate(eHarm, ModelBox.Header.gameObject.transform, true);
           bufi.transform.localPosition = new Vector3(0, 0.6f, 0);
           bufi.transform.localRotation = eHarm.transform.rotation;
           // Tracking the instance lets the next Buffs assignment or OnDestroy remove it.
           buffGameObjectList.Add(bufi);
       };
    }
    /// <summary>
    /// 设置战斗单位信息 
    /// </summary>
    public void Setup(
        BattleUnitId id,
        string unitName,
        CharacterModelBox box,
        int hp, int hpMax,
        int mp, int mpMax,
        CombatSeat seat,
        Dictionary<byte,byte> mybuffs
        )
    {
        // Model comes from the box, and LocalOriginalPosition is taken from the box's local
        // position, replacing the value that Awake read from this object's transform.
        BattleUnitId = id;
        UnitName = unitName;
        ModelBox = box;
        Model = box.Model;
        Seat = seat;

        LocalOriginalPosition = box.gameObject.transform.localPosition;

        HpMax = hpMax;
        Hp = hp;
        MpMax = mpMax;
        Mp = mp;
        // Buffs is assigned last, so the setter clears effects left from an earlier setup.
        Buffs = mybuffs;


    }

    /// <summary>
    /// If no CharacterModelBox sits on the same object, ModelBox and Model stay null until Setup
    /// supplies them.
    /// </summary>
    protected void Awake()
    {
        coll = GetComponent<BoxCollider>();

        ModelBox = GetComponent<CharacterModelBox>();
        if (ModelBox != null)
        {
            Model = ModelBox.Model;
        }

        LocalOriginalPosition = transform.localPosition;

    }


    /// <summary>
    /// Moves the model box rather than this transform and needs ModelBox to be set.
    /// </summary>
    public void ResetPosition()
    {
        ModelBox.transform.localPosition = LocalOriginalPosition;
    }

    private void OnDestroy()
    {
        foreach (var gameObject in buffGameObjectList)
        {
            Destroy(gameObject);
        }

    }
   

    private int HpMax;
    private int MpMax;
    private bool disappear;
    /// <summary>
    /// 对应符文库中的角色卡片
    /// </summary>
    public string UnitName;
    private Assets.Scripts.BattleUnitBarViewModel.ItemViewModel _barVm;


    public GameObject TmpEffect;
   

}


/// <summary>
/// Each property carries a NetworkDataMember code (1 to 8, 15, 16, 20, 21), and the codes do not
/// follow declaration order.
/// </summary>
public class BattleClientUnitSnapshot
{
    /// <summary>
    /// 战斗者的角色ID
    /// </summary>
    [NetworkDataMember(Code = 1)]
    public Hope.Common.Model.BattleUnitId Id { get; set; }

    /// <summary>
    /// 角色名
    /// </summary>
    [NetworkDataMember(Code = 2)]
    public string Name { get; set; }

    /// <summary>
    /// 模型类型
    /// </summary>
    [NetworkDataMember(Code = 3)]
    public int ModelTypeId { get; set; }


    /// <summary>
    /// 生命
    /// </summary>
    [NetworkDataMember(Code = 4)]
    public int Hp { get; set; }


    /// <summary>
    /// 生命的最大值
    /// </summary>
    [NetworkDataMember(Code = 5)]
    public int HpMax { get; set; }


    /// <summary>
    /// 能量
    /// </summary>
    [NetworkDataMember(Code = 6)]
    public int Mp { get; set; }


    /// <summary>
    /// 能量的最大值
    /// </summary>
    [NetworkDataMember(Code = 7)]
    public int MpMax { get; set; }

    /// <summary>
    /// buff列表
    /// </summary>
    [NetworkDataMember(Code = 15)]
    public Dictionary<byte, byte> Buffs { get; set; }

    /// <summary>
    /// 显示的消息
    /// </summary>
    [NetworkDataMember(Code = 8)]
    public string Message { get; set; }

    /// <summary>
    /// 副本推图的星级
    /// </summary>
    [NetworkDataMember(Code = 16)]
    public byte Star { get; set; }


    /// <summary>
    /// 副本推图的关卡
    /// </summary>
    [NetworkDataMember(Code = (byte)21)]

    public byte Stage { get; set; }

    /// <summary>
    /// 底部特效类型
    /// </summary>
    [NetworkDataMember(Code = 20)]
    public byte BottomEffectType { get; set; }



}

/// <summary>
/// Plain holder of one buff's type, round count, parent and spawned objects; the Buffs setter
/// empties BuffInstance for 灼烧.
/// </summary>
public class ClientUnitBuff 
{
    public BattleBuffType BuffType;
    

    public byte Round;
    public GameObject Parent;//创建的buff要绑定的父物体
  
    public List<GameObject> BuffInstance = new List<GameObject>();

}
