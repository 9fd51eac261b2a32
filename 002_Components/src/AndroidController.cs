using UnityEngine;

/// <summary>
/// 给安卓调用 用于测试
/// </summary>
public class AndroidController : MonoBehaviour
{
    /// <summary>
    /// 安卓回调测试
    /// </summary>
    /// <param name="msg"></param>
    public void Message(string msg){
        // msg is passed as the format string, so braces in it are read as placeholders.
        Debug.LogFormat(msg);
    }
}
