using System;
using System.Linq;
using Components.Player.Scripts;
using Hope.Common.Code;
using Xunit;

namespace Hope.Tests
{
    /// <summary>Growth jobs: attribute points (jobs.md §2 D5), the gear library (E4), the codex and skill info (E8).</summary>
    [Collection("client")]
    public class GrowthTests : LevelJobTests
    {
        public GrowthTests(ClientFixture client) : base(client) { }

        [Fact]
        public void AllocatePoints_MovesFreePointsAndCommitsTheTotalsThenReturnsToTheAttributes()
        {
            EnterLevel();
            var player = PlayerViewModel.Instance;
            player.AttributeDataContext.AllocateFreePointCommand.Execute();
            Assert.Equal("加点", player.Panel.CurrentPage.PageName);
            var editor = player.PointEditor;
            Assert.True(editor.gameObject.activeSelf);
            ClientFixture.Until(() => editor.SavePointCommand != null);

            editor.HpViewModel.AddPoint.Execute();
            editor.HpViewModel.AddPoint.Execute();
            editor.ApViewModel.AddPoint.Execute();
            editor.HpViewModel.ReducePoint.Execute();
            Assert.Equal(98, editor.FreePoint);
            Assert.Equal(250, editor.HpViewModel.CurrentValue);
            Assert.Equal(70, editor.ApViewModel.CurrentValue);
            Assert.True(editor.HpViewModel.ShowReduceButton);
            Assert.False(editor.MpViewModel.ShowReduceButton);

            client.Game.Received.Clear();
            editor.SavePointCommand.Execute();
            ClientFixture.Until(() => client.Game.Received.Any(r => r.OperationCode == (byte)OperationCode.CommitPlayerAttribute));
            var sent = client.Game.Received.Last(r => r.OperationCode == (byte)OperationCode.CommitPlayerAttribute).Parameters;
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { 1, 2, 3, 4 }.Select(k => Convert.ToInt32(sent[(byte)k])));
            Assert.Equal("属性", player.Panel.CurrentPage.PageName);
            Assert.False(editor.gameObject.activeSelf);
        }

        [Fact]
        public void AllocatePoints_TakesNoPointBelowTheStartNorBeyondThePool()
        {
            EnterLevel();
            var editor = PlayerViewModel.Instance.PointEditor;
            editor.Setup(3, 350, 0, 200, 0, 60, 0, 20, 1);
            editor.HpViewModel.ReducePoint.Execute();
            Assert.Equal(3, editor.HpViewModel.CurrentPoint);
            editor.SpViewModel.AddPoint.Execute();
            editor.SpViewModel.AddPoint.Execute();
            Assert.Equal(1, editor.SpViewModel.CurrentPoint);
            Assert.Equal(0, editor.FreePoint);
            Assert.False(editor.HpViewModel.ShowAddButton);
        }
    }
}
