/*
 * Shows the engine version string, taken from localGameSettings each time the view starts showing.
 */
using Peppermint.DataBinding;

public class 视图_游戏基本信息 : BaseViewModel<视图_游戏基本信息>
{
	/// <summary>
	/// Read in OnShowStart, so it must be assigned before the view is first shown.
	/// </summary>
	public LocalGameSettings localGameSettings;

	private string _engineVersion;

	private string _assetVersion;

	public string EngineVersion
	{
		get
		{
			return _engineVersion;
		}
		set
		{
			SetProperty(ref _engineVersion, value, "EngineVersion");
		}
	}

	public string AssetVersion
	{
		get
		{
			return _assetVersion;
		}
		set
		{
			SetProperty(ref _assetVersion, value, "AssetVersion");
		}
	}

	protected override void OnStart()
	{
	}

	protected override void OnShowStart()
	{
		EngineVersion = localGameSettings.ToVersionString();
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
