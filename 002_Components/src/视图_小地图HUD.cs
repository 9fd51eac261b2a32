/*
 * Keeps bindable CurrentX and CurrentY in step with the hero's map position through
 * HeroManager.OnHeroPositionChanged. The handler is subscribed in OnEnable and removed in
 * OnDisable. MapName is never assigned in this class.
 */
using Hope.Common.Model;

using Peppermint.DataBinding;



public class 视图_小地图HUD : BaseViewModel<视图_小地图HUD>
{

    private void OnEnable()
    {
        HeroManager.OnHeroPositionChanged += OnHeroPositionChanged;
    }
    private void OnDisable()
    {
        HeroManager.OnHeroPositionChanged -= OnHeroPositionChanged;
    }
    private void OnHeroPositionChanged(Vector v)
    {
        // The byte cast drops the fraction, and any value outside 0–255 wraps.
        CurrentX = (byte)v.X;
        CurrentY = (byte)v.Y;
    }


    private byte _currentX;

    [Bindable]
    public byte CurrentX
    {
        get { return _currentX; }
        set
        {
            SetProperty(ref _currentX, value);
        }
    }
    private byte _currentY;

    [Bindable]
    public byte CurrentY
    {
        get { return _currentY; }
        set
        {
            SetProperty(ref _currentY, value);
        }
    }

    private string _mapName;

    [Bindable]
    public string MapName
    {
        get { return _mapName; }
        set
        {
            SetProperty(ref _mapName, value);
        }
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
