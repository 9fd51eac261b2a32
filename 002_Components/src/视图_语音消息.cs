/*
 * Handles a voice-message panel. 按下话筒 marks recording, clears Content and shows the view, and 松开话筒
 * clears the flag. The static 录音完成 stores the result text, file id and path on Instance, and the
 * static 录音失败 shows the error and hides the view. 发送录音 sends Content as a text message on the
 * PageTab channel.
 */
using System;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_语音消息 : BaseViewModel<视图_语音消息>
{
	private bool _recording;

	private string _content;

	private string _filePath;

	private string _fileId;

	public bool Recording
	{
		get
		{
			return _recording;
		}
		set
		{
			SetProperty(ref _recording, value, "Recording");
		}
	}

	public string Content
	{
		get
		{
			return _content;
		}
		set
		{
			SetProperty(ref _content, value, "Content");
		}
	}

	public string FilePath
	{
		get
		{
			return _filePath;
		}
		set
		{
			SetProperty(ref _filePath, value, "FilePath");
		}
	}

	public string FileId
	{
		get
		{
			return _fileId;
		}
		set
		{
			SetProperty(ref _fileId, value, "FileId");
		}
	}

	protected override void OnStart()
	{
		// Starts every session on the 世界 channel.
		PageTab = ChatChannelTypeCode.世界;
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

	public void 按下话筒()
	{
		Debug.LogFormat("按下话筒");
		Recording = true;
		Content = "";
		View.Show(true);
	}

	public void 松开话筒()
	{
		Debug.LogFormat("松开话筒");
		Recording = false;
	}

	/// <summary>
	/// Static, so it writes into the shared Instance rather than a particular component reference.
	/// </summary>
	public static void 录音完成(string filePath, string fileId, string result)
	{
		Instance.Content = result;
		Instance.FileId = fileId;
		Instance.FilePath = filePath;
	}

	public static void 录音失败(string errorMessage)
	{
		视图_冒泡消息.ShowMessage("{0}", errorMessage);
		Instance.View.Hide(true);
	}

	/// <summary>
	/// Only Content and the channel are sent; FileId is just logged. Content is still empty if 录音完成
	/// has not run since 按下话筒, which blocks sending.
	/// </summary>
	public void 发送录音()
	{
		Debug.LogFormat("发送:" + FileId);
		if (string.IsNullOrEmpty(Content))
		{
			视图_冒泡消息.ShowMessage("不能发送空消息");
			return;
		}
		NetworkFactory.SendOperationEvent(OperationEventCode.发送消息_文字, (byte)PageTab, Content);
		View.Hide(true);
		视图_冒泡消息.ShowMessage("发送成功");
	}

	private ChatChannelTypeCode _pageTab;

	public ChatChannelTypeCode PageTab
	{
		get
		{
			return _pageTab;
		}
		set
		{
			SetProperty(ref _pageTab, value, "PageTab");
		}
	}

	/// <summary>
	/// Any name that fails Enum.TryParse falls back to 世界. Numeric strings parse as enum values
	/// too.
	/// </summary>
	public void OnClickChannelType(string tabName)
	{
		if (Enum.TryParse<ChatChannelTypeCode>(tabName, out var result))
		{
			PageTab = result;
		}
		else
		{
			PageTab = ChatChannelTypeCode.世界;
		}
	}
}
