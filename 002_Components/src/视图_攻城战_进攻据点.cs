/*
 * Exposes a title and content for binding, copied from the static Announcement each time the view
 * starts showing.
 */
using Hope.Common.Protocol;
using Peppermint.DataBinding;

public class 视图_攻城战_进攻据点 : BaseViewModel<视图_攻城战_进攻据点>
{
	private string _title;

	private string _content;

	public string Title
	{
		get
		{
			return this._title;
		}
		set
		{
			base.SetProperty<string>(ref this._title, value, "Title");
		}
	}

	public string Content
	{
		get
		{
			return this._content;
		}
		set
		{
			base.SetProperty<string>(ref this._content, value, "Content");
		}
	}

	protected override void OnStart()
	{
	}

	protected override void OnShowStart()
	{
		// With no announcement set, the last shown title and content remain.
		if (Announcement != null)
		{
			this.Title = Announcement.title;
			this.Content = Announcement.content;
		}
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

	/// <summary>
	/// Read only in OnShowStart, so it must be set before the view is shown.
	/// </summary>
	public static AnnouncementObject Announcement;
}
