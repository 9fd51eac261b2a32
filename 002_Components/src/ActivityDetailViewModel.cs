/*
 * Singleton view model behind an activity detail panel: ShowActivityDetail looks up an activity by
 * id in the ActivityObject meta table. If it exists, the method copies its name, description and
 * icon into bound properties and opens the Doozy view. Awake publishes the instance, and Start
 * registers it as the "ActivityDetailViewModel" binding source, so lookups by that name work only
 * after Start.
 */
using Peppermint.DataBinding;
using System.Linq;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using TMPro;
using UnityEngine;

public class ActivityDetailViewModel: BindableMonoBehaviour
{
    public static ActivityDetailViewModel Instance;
    public Doozy.Engine.UI.UIView _View;
    ActivityObject Meta;

    private string _activityName;

    public string ActivityName
    {
        get => _activityName;
        set { SetProperty(ref _activityName, value); }
    }
    private string _activityDesc;

    public string ActivityDesc
    {
        get => _activityDesc;
        set { SetProperty(ref _activityDesc, value); }
    }
    private string _sprite;

    public string Sprite
    {
        get => _sprite;
        set { SetProperty(ref _sprite, value); }
    }
    
    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        BindingHelper.AddSource("ActivityDetailViewModel",this  );
    }

    public void ShowActivityDetail(int activityId)
    {
        // The first row with a matching id wins; an unknown id leaves Meta null.
        Meta = MetaTable<ActivityObject>.ItemList.FirstOrDefault(p => p.Id == activityId);
        if(Meta == null)
        {
            视图_冒泡消息.ShowMessage("活动不存在 {0}",activityId);
            return;
        }
        UnityEngine.Debug.LogFormat("activity info {0}",Meta.Icon);
        ActivityName = Meta.Name;
        ActivityDesc = Meta.Desc;
        Sprite = Meta.Icon;
        // Shown last so the panel opens with the new values already bound.
        _View.Show();
    }
}
