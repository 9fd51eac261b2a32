using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hope.Common.Code;
using Hope.Stubs.GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Social pieces: the share buttons, the links opened in a browser.</summary>
    [Collection("client")]
    public class SocialPiecesTests
    {
        readonly ClientFixture client;

        public SocialPiecesTests(ClientFixture client) => this.client = client;

        /// <summary>Runs act with the console captured and returns what it printed.</summary>
        static string Console(Action act)
        {
            // Console.Out is restored in the finally, so a throwing act cannot leave later tests
            // writing into this writer.
            var saved = System.Console.Out;
            var writer = new StringWriter();
            // The synchronized wrapper keeps output from other threads during act going into the
            // one writer in one piece.
            System.Console.SetOut(TextWriter.Synchronized(writer));
            try { act(); }
            finally { System.Console.SetOut(saved); }
            return writer.ToString();
        }

        /// <summary>
        /// Both capture tests wait on this file, so each deletes it first; File.Delete does not
        /// throw when it is absent.
        /// </summary>
        static string Shot => Path.Combine(Application.persistentDataPath, "y110share.jpg");

        [Fact]
        public void CaptureButton_ClickSavesTheScreenForTapTapAndPutsTheSceneBack()
        {
            client.EnterLevel();
            File.Delete(Shot);
            var canvas = GameObject.Find("Canvas - MasterCanvas Expand").GetComponent<Canvas>();
            var input = GameObject.Find("Player Input Controller");
            // The TapTap page's one-tap publish button.
            视图_TapTap活动.Instance.GetComponentInChildren<CaptureButton>().GetComponent<Button>().onClick.Invoke();
            // For the shot the canvas renders through the camera and the input controller is hidden.
            Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
            // Checked right after the click, before any frame runs, so the switch happens within
            // the click itself.
            Assert.False(input.activeSelf);
            // The wait needs both the file and the controller back, so the overlay check after it
            // sees the finished restore.
            ClientFixture.Until(() => File.Exists(Shot) && input.activeSelf);
            Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
        }

        [Fact]
        public void CaptureScreen_SavesTheScreenAndHandsItToTheWeChatShare()
        {
            client.EnterLevel();
            File.Delete(Shot);
            var output = Console(() =>
            {
                视图_系统设置.Instance.GetComponentInChildren<CaptureScreen>().截屏();
                ClientFixture.Until(() => File.Exists(Shot));
                // The condition never holds, so this keeps frames running for 0.2 and lets the
                // share log after the save reach the capture.
                EngineHost.RunUntil(() => false, 0.2f);
            });
            Assert.Contains("filePath is " + Shot, output);
            Assert.Contains("---微信分享图片", output);
        }

        [Fact]
        public void UrlBrowser_AndTheServersOpenBrowserSubEvent_OpenTheAddress()
        {
            client.EnterLevel();
            // The settings' link to the game's site.
            var link = 视图_系统设置.Instance.GetComponentInChildren<UrlBrowser>();
            Assert.Contains("Application.OpenURL: http://www.dalravan.example/", Console(() => link.GetComponent<Button>().onClick.Invoke()));

            // The server opens an address: here in answer to the level's finished loading.
            var saved = client.Replies.Events[(short)OperationEventCode.CliFinishLoad];
            var open = client.Replies.SubEvent((short)SubEventCode.客户端打开浏览器ByURL, new Dictionary<byte, object> { [1] = "https://news.example.org/" });
            // A new Reply is built so saved keeps its own event list; Prepend puts the
            // open-browser event ahead of the usual ones.
            client.Replies.Events[(short)OperationEventCode.CliFinishLoad] = new Reply { Events = saved.Events.Prepend(open).ToList() };
            var output = "";
            try
            {
                output = Console(() =>
                {
                    // Entering the level again sends CliFinishLoad, which now answers with the
                    // open-browser event.
                    client.EnterLevel();
                    EngineHost.RunUntil(() => false, 1f);
                });
            }
            finally { client.Replies.Events[(short)OperationEventCode.CliFinishLoad] = saved; }
            Assert.Contains("Application.OpenURL: https://news.example.org/", output);
        }
    }
}
