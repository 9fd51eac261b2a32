/*
 * Fetches an announcement over HTTP each time the view starts showing, and pushes its title and
 * content into bound properties. The last successful result is kept in the static Announcement
 * field. A later showing displays that cached result at once, while a fresh request runs in the
 * background and then overwrites it.
 */
using System.Collections;
using Hope.Common.Code;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using Peppermint.DataBinding;
using UnityEngine.Networking;

public class 视图_公告 : BaseViewModel<视图_公告>
{
    public static AnnouncementObject Announcement;
    private string _title;
    
    public string Title
    {
        get { return _title;} 
        set { SetProperty(ref _title, value); }
    }
    
    private string _content;
    
    public string Content
    {
        get { return _content;} 
        set { SetProperty(ref _content, value); }
    }

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        StartCoroutine(LoadAnnouncement());
        // Applies the cached result immediately. On the first showing it is still null, so the
        // fields keep their old values until the coroutine finishes.
        if (Announcement != null)
        {
            Title = Announcement.title;
            Content = Announcement.content;
        }
    }

    IEnumerator LoadAnnouncement()
    {
        UnityWebRequest webRequest = UnityWebRequest.Get(GameManager.Settings.ApiServer + "/announcementV3");
        yield return webRequest.SendWebRequest();
        if (!webRequest.isHttpError && !webRequest.isNetworkError)
        {
            Announcement = JsonConvert.DeserializeObject<AnnouncementObject>(webRequest.downloadHandler.text);
            Title = Announcement.title;
            Content = Announcement.content;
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
}
