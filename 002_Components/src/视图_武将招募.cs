/*
 * Runs the general recruitment screen. When shown, it asks the server for recruitment status and
 * keeps a one-second countdown to the next refresh. It lets the player pick a camp filter and a
 * recruitment type, then sends one-time or ten-time recruit requests. Server replies arrive
 * through the two sub-event listeners that OnEnable adds and OnDisable removes. IsShowing works as
 * a busy flag: TestAdd sets it and skips while it is set, and it is cleared only by the task
 * progress bar's stop event, a status reply or OnShowStart.
 */
using System;
using System.Collections;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_武将招募 : BaseViewModel<视图_武将招募>
{
    private MEC.CoroutineHandle _coroutineHandle;

    private CountryTypeCode _country;

    private bool _hasCountry;

    private int _propAmount;

    private int _remainCount;

    private int _price;

    private bool _useProp;

    private CountryTypeCode _finalCountry;

    private bool _isShowing;

    private bool _free;

    private short _second;

    private string _timeString;

    private string _animalName;

    private string _animalDesc;

    private string _modelName;

    private RecruitmentType _招募类型;

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.武将_招募_一次, 武将_招募_一次);
        NetworkFactory.AddSubEventListener(SubEventCode.武将_招募_基本信息, 武将_招募_基本信息);
        视图_任务进度条.OnTaskStop += OnTaskStoped;
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_招募_一次, 武将_招募_一次);
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_招募_基本信息, 武将_招募_基本信息);
        视图_任务进度条.OnTaskStop -= OnTaskStoped;
    }

    private void OnTaskStoped()
    {
        IsShowing = false;
    }

    /// <summary>
    /// Key 4 is read straight into the countdown field, so each status reply also resets the timer;
    /// the other keys fill the camp, prop amount, price, remaining count and free flag.
    /// </summary>
    private void 武将_招募_基本信息(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out CountryTypeCode countryTypeCode);
        GameUtils.TryReadDic(response.Parameters, 2, out bool yes);
        GameUtils.TryReadDic(response.Parameters, 3, out int amount);
        GameUtils.TryReadDic(response.Parameters, 4, out _second);
        GameUtils.TryReadDic(response.Parameters, 5, out int p);
        GameUtils.TryReadDic(response.Parameters, 7, out int remainCount);
        GameUtils.TryReadDic(response.Parameters, 8, out bool free);

        IsShowing = false;
        Free = free;

        // The countdown runs from the remaining time read from key 4; a reply without one restarts
        // it at 900 seconds, shown as 00:15:00.
        if (_second <= 0)
        {
            _second = 900;
        }
        // HasCountry follows the camp in the reply, not the player's current Country selection: 无
        // means none, and any other value means one is set.
        if (countryTypeCode == CountryTypeCode.无)
        {
            HasCountry = false;
        }
        else
        {
            HasCountry = true;
        }

        PropAmount = amount;
        RemainCount = remainCount;
        Price = p;
        Debug.LogFormat("price is " + Price.ToString());
    }


    /// <summary>
    /// Clicking the camp that is already selected toggles it back to 无. RangeName then follows the
    /// result, e.g. 无 gives "全部阵营", 群雄 gives "群雄阵营", and any other member X gives "X国阵营". A string
    /// that fails Enum.TryParse ignores the click.
    /// </summary>
    public void 选择阵营(string countryString)
    {
        if (Enum.TryParse(countryString, out CountryTypeCode countryTypeCode))
        {
            if (Country == countryTypeCode)
            {
                Country = CountryTypeCode.无;
            }
            else
            {
                Country = countryTypeCode;
            }

            if (Country == CountryTypeCode.无)
            {
                RangeName = "全部阵营";
            }
            else if (Country == CountryTypeCode.群雄)
            {
                RangeName = "群雄阵营";
            }
            else
            {
                RangeName = Country.ToString() + "国阵营";
            }
        }
    }

    public void CloseButton()
    {
        GraphNodeLoader.LoadNode("其他", "default");
    }

    /// <summary>
    /// The single-recruit reply only opens the two reward prompts and leaves IsShowing as it is.
    /// </summary>
    private void 武将_招募_一次(ExitGames.Client.Photon.EventData response)
    {
        视图_获得武将提示.Show();
        视图_获得道具提示.Show();
    }

    /// <summary>
    /// The countdown coroutine is started once here, not on each showing; the default type makes
    /// TestAdd send a one-time recruit with a true flag.
    /// </summary>
    protected override void OnStart()
    {
        招募类型 = RecruitmentType.消耗10个元宝;
        StartCoroutine(CountDown());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        Debug.LogFormat("武将招募 OnDestroy");
    }

    /// <summary>
    /// Ticks once per second for the life of the object, until StopAllCoroutines runs in OnDestroy.
    /// Each tick with time left decrements and formats it, e.g. 900 becomes 899 and TimeString
    /// becomes "00:14:59". At zero it calls OnShowStart, which requests fresh status, and the reply
    /// sets the seconds again.
    /// </summary>
    private IEnumerator CountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (_second > 0)
            {
                _second--;

                var timeSpan = TimeSpan.FromSeconds(_second);
                TimeString = timeSpan.ToString(@"hh\:mm\:ss");
            }
            else
            {
                OnShowStart();
            }
        }
    }

    /// <summary>
    /// Resets the camp filter to all camps and clears the busy flag before asking for status; the
    /// reply arrives in 武将_招募_基本信息.
    /// </summary>
    protected override void OnShowStart()
    {
        Country = CountryTypeCode.无;
        RangeName = "全部阵营";
        IsShowing = false;

        NetworkFactory.SendOperationEvent(OperationEventCode.武将_招募_基本信息);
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

    public CountryTypeCode Country
    {
        get => _country;
        set => SetProperty(ref _country, value);
    }

    public bool HasCountry
    {
        get => _hasCountry;
        set => SetProperty(ref _hasCountry, value);
    }

    public int PropAmount
    {
        get => _propAmount;
        set => SetProperty(ref _propAmount, value);
    }

    public int RemainCount
    {
        get => _remainCount;
        set => SetProperty(ref _remainCount, value);
    }

    public int Price
    {
        get => _price;
        set => SetProperty(ref _price, value);
    }

    public bool UseProp
    {
        get => _useProp;
        set => SetProperty(ref _useProp, value);
    }

    /// <summary>
    /// Sends at most one request until IsShowing is cleared. 消耗1个招募令 sends a one-time recruit with
    /// only the camp, 消耗10个元宝 adds a true flag, and 连续10次招募 sends a ten-time recruit. A byte value
    /// outside the three names throws.
    /// </summary>
    public void TestAdd()
    {
        if (IsShowing)
        {
            return;
        }

        IsShowing = true;

        switch (招募类型)
        {
            case RecruitmentType.消耗1个招募令:
                NetworkFactory.SendOperationEvent(OperationEventCode.武将_招募_一次, Country);
                break;
            case RecruitmentType.消耗10个元宝:
                NetworkFactory.SendOperationEvent(OperationEventCode.武将_招募_一次, Country, true);
                break;
            case RecruitmentType.连续10次招募:
                NetworkFactory.SendOperationEvent(OperationEventCode.武将_招募_十次, Country);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Unlike TestAdd, these two send the UseProp toggle as the flag and neither check nor set
    /// IsShowing.
    /// </summary>
    public void 招募一次()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_招募_一次, Country, UseProp);
    }

    public void 招募十次()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.武将_招募_十次, Country, UseProp);
    }

    public void 使用招募令()
    {
        UseProp = !UseProp;
    }

    public bool IsShowing
    {
        get => _isShowing;
        set => SetProperty(ref _isShowing, value);
    }

    public bool Free
    {
        get => _free;
        set => SetProperty(ref _free, value);
    }

    public string TimeString
    {
        get => _timeString;
        set => SetProperty(ref _timeString, value);
    }

    public string AnimalName
    {
        get => _animalName;
        set => SetProperty(ref _animalName, value);
    }

    public string AnimalDesc
    {
        get => _animalDesc;
        set => SetProperty(ref _animalDesc, value);
    }

    public string ModelName
    {
        get => _modelName;
        set => SetProperty(ref _modelName, value);
    }

    public RecruitmentType 招募类型
    {
        get => _招募类型;
        set => SetProperty(ref _招募类型, value);
    }

    private string _rangeName = "全部阵营";

    public string RangeName
    {
        get => _rangeName;
        set => SetProperty(ref _rangeName, value);
    }

    /// <summary>
    /// A string that names no RecruitmentType member leaves the current type unchanged.
    /// </summary>
    public void 点击招募类型按钮(string recruitmentType)
    {
        if (Enum.TryParse(recruitmentType, out RecruitmentType r))
        {
            招募类型 = r;
        }
    }

    public enum RecruitmentType : byte
    {
        消耗1个招募令,
        消耗10个元宝,
        连续10次招募,
    }
}
