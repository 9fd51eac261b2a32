/*
 * Detail popup for one activity: Show makes the view visible and copies the meta entry's name,
 * description, icon and reward string into the bound properties, while Category keeps its default.
 */
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;

public class 视图_活动详情 : BaseViewModel<视图_活动详情>
{
	private string _category = "活动";

	private string _itemName;

	private string _propList;

	private string _itemDesc;

	private string _sprite;

	private ObjectId _id;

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

	public string Category
	{
		get
		{
			return _category;
		}
		set
		{
			SetProperty(ref _category, value, "Category");
		}
	}

	public string ItemName
	{
		get
		{
			return _itemName;
		}
		set
		{
			SetProperty(ref _itemName, value, "ItemName");
		}
	}

	public string PropList
	{
		get
		{
			return _propList;
		}
		set
		{
			SetProperty(ref _propList, value, "PropList");
		}
	}

	public string ItemDesc
	{
		get
		{
			return _itemDesc;
		}
		set
		{
			SetProperty(ref _itemDesc, value, "ItemDesc");
		}
	}

	public string Sprite
	{
		get
		{
			return _sprite;
		}
		set
		{
			SetProperty(ref _sprite, value, "Sprite");
		}
	}

	/// <summary>
	/// Both actions send operation 18 with _id and an action byte (1 here, 11 in DeleteProp) and
	/// hide the view without waiting for any reply.
	/// </summary>
	public void UseProp()
	{
		NetworkFactory.SendOperation((OperationCode)18, new object[2] { _id, (byte)1 });
		View.Hide();
	}

	public void DeleteProp()
	{
		NetworkFactory.SendOperation((OperationCode)18, new object[2] { _id, (byte)11 });
		View.Hide();
	}

	public static void Show(ActivityObject meta)
	{
		Instance.View.Show();
		Instance.ItemName = meta.Name;
		Instance.ItemDesc = meta.Desc;
		Instance.Sprite = meta.Icon;
		Instance.PropList = meta.RewardString;
	}
}
