using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Example;
using Hope.Stubs.GameServer;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel. These tests share static client state,
    /// such as Host and NetworkFactory.
    /// </summary>
    [Collection("client")]
    public class NetworkTests
    {
        [Fact]
        public void NetworkFactory_SendsOperationsAndDeliversRepliesAndSubEvents()
        {
            var table = new ReplyTable();
            table.Operations[(byte)OperationCode.Auth] = new Reply { ReturnCode = 1, DebugMessage = "no" };
            table.Events[(short)OperationEventCode.角色_详情] = new Reply
            {
                Events = { table.SubEvent((short)SubEventCode.角色_详情, new Dictionary<byte, object> { { 1, "张三" } }) },
            };
            using var server = new GameServer(table) { Log = _ => { } };
            // Port 0 lets the server take any free port, and the port it bound is returned for
            // Connect.
            int port = server.Start(0);

            Host.Setup(Path.Combine(Path.GetTempPath(), "hope-tests-network"));
            EngineHost.RegisterScene("network", -1, Host.Managers);
            EngineHost.LoadFirstScene();
            EngineHost.RunFrame();
            OperationResponse auth = null;
            EventData detail = null;
            // Listeners are added before Connect, so the auth reply cannot arrive before anyone
            // listens for it.
            NetworkFactory.AddResponseListener(OperationCode.Auth, r => auth = r);
            NetworkFactory.AddSubEventListener(SubEventCode.角色_详情, e => detail = e);

            NetworkFactory.Instance.Connect("127.0.0.1:" + port);
            Assert.True(EngineHost.RunUntil(() => auth != null, 10));
            Assert.Equal(1, auth.ReturnCode);
            Assert.Equal("no", auth.DebugMessage);

            // A sub-operation goes out as OperationCode.Event, with its own code under
            // SubOperationCode and the extra arguments numbered from 1.
            NetworkFactory.SendOperationEvent(OperationEventCode.角色_详情, 7, "x");
            Assert.True(EngineHost.RunUntil(() => detail != null, 10));
            Assert.Equal("张三", detail.Parameters[1]);
            var sent = server.Received.Last();
            Assert.Equal((byte)OperationCode.Event, sent.OperationCode);
            Assert.Equal((short)OperationEventCode.角色_详情, sent.Parameters[(byte)ParameterCode.SubOperationCode]);
            Assert.Equal(7, sent.Parameters[1]);
        }
    }
}
