/*
 * Drives one character's Animancer clips for attack, damage, idle, walk and death. Attack and
 * damage return to idle, or to death, through their end events. PlayAttack also plays an attack
 * sound chosen by gender when ModelMeta is set. SwitchWalk sets IsWalking and SwitchIdle clears
 * it. SetAngle turns the animated object to a yaw and, for 2D, adds a tilt of up to 20 degrees on
 * x and z that depends on the yaw's quadrant.
 */
using Animancer;
using Doozy.Engine.Soundy;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AnimancerComponent))]
public class CharacterModel : MonoBehaviour
{
    public AnimancerComponent _Animancer;
    [SerializeField] protected ClipState.Transition _Attack; // 攻击动作
    [SerializeField] protected ClipState.Transition _Damage; // 受击
    [SerializeField] protected ClipState.Transition _Idle; // 站立
    [SerializeField] protected ClipState.Transition _Walk; // 走
    [SerializeField] protected ClipState.Transition _Die; // 死亡
    public GameObject Weapon;
    [HideInInspector] public ModelObject ModelMeta;
    public bool IsWalking;

    protected void Awake()
    {
        // Uses the component on this object when none is assigned; if there is still none, Awake
        // logs and returns early.
        if (_Animancer == null)
            _Animancer = GetComponent<AnimancerComponent>();

        if (_Animancer == null)
        {
            Debug.LogFormat("模型不完整 {0}", gameObject.name);
            return;
        }

        _Animancer.ActionOnDisable = AnimancerComponent.DisableAction.Reset; // 禁用的时候
    }

    private void Start()
    {
        SwitchIdle();
    }

    public AnimancerState PlayAttack()
    {
        var anim = _Animancer.Play(_Attack);
        // Rewinding to 0 restarts the attack even if the same state is already playing.
        anim.Time = 0;
        // Clearing OnEnd first keeps callbacks from earlier plays from stacking on the reused
        // state.
        anim.Events.OnEnd = null;
        anim.Events.OnEnd += (() =>
        {
            SwitchIdle();
        });
        
        if(ModelMeta!= null)
        {
            if (ModelMeta.Gender == GenderTypeCode.Boy)
            {
                SoundyManager.Play("音效", "男攻击");   
            }
            else if (ModelMeta.Gender == GenderTypeCode.Girl)
            {
                SoundyManager.Play("音效", "女攻击");   
            }
        }
        
        return anim;
    }

    public AnimancerState PlayDamage(bool die)
    {
        var anim = _Animancer.Play(_Damage);
        anim.Time = 0;
        anim.Events.OnEnd = null;
        anim.Events.OnEnd += () =>
        {
            // The die flag is captured when the clip starts, so that value chooses between death
            // and idle at the end.
            if (die)
            {
                SwitchDie();
                return;
            }

            SwitchIdle();
        };
        return anim;
    }

    public void SwitchIdle()
    {
        if (_Idle != null)
        {
            var time = AnimancerPlayable.GetFadeOutDuration(0.25f);
            _Animancer.Play(_Idle, time);
        }

        IsWalking = false;
    }

    public AnimancerState SwitchDie()
    {
        if (_Die != null)
        {
            var time = AnimancerPlayable.GetFadeOutDuration(0.25f);
            return _Animancer.Play(_Die, time);
        }
        // Returns null when no death clip is assigned.
        return null;
    }

    public void SwitchWalk()
    {
        IsWalking = true;
        _Animancer.Play(_Walk);
    }

    private void OnEnd()
    {
    }
    
    public void SetRotation(Quaternion targetRotation, float deltaTime, float rotationSpeed)
    {
        // The factor is deltaTime * rotationSpeed; at 60 fps and speed 6 it is 0.1, covering a
        // tenth of the remaining angle per frame, and 1 or more snaps straight to the target.
        _Animancer.gameObject.transform.rotation = Quaternion.Slerp(_Animancer.gameObject.transform.rotation, targetRotation, deltaTime * rotationSpeed);
    }
    
    
    public void SetAngle(float num, bool is2D = true)
    {
        var rootGameObject = this._Animancer.gameObject;
        var quaternion = new Quaternion();
        float x = 0, z = 0;
        // Example: num 45 gives x = -(1 - 0.5)*20 = -10 and z = -0.5*20 = -10; num 0 gives x -20,
        // z 0; num 180 gives x 20, z 0; values outside 0 to 360 keep both at 0.
        if (is2D)
        {
            if (num >= 0 && num <= 90)
            {
                x = -(1 - num / 90) * 20;
                z = -(num / 90) * 20;
            }
            else if (num > 90 && num <= 180)
            {
                x = (1 - (180 - num) / 90) * 20;
                z = -((180 - num) / 90) * 20;
            }
            else if (num > 180 && num <= 270)
            {
                x = ((270 - num) / 90) * 20;
                z = (1 - (270 - num) / 90) * 20;
            }
            else if (num > 270 && num <= 360)
            {
                x = -(1 - (360 - num) / 90) * 20;
                z = ((360 - num) / 90) * 20;
            }
        }

        // num is the yaw in degrees; x and z stay 0 when is2D is false.
        quaternion.eulerAngles = new Vector3(x, num, z);
        rootGameObject.transform.rotation = quaternion;
    }
}
