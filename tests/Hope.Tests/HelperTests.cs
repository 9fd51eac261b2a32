using System;
using System.Collections.Generic;
using System.IO;
using Components.Events;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Components.Responses;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    /// <summary>The helpers the client computes with. In the client collection because GameLog's test takes the console.</summary>
    [Collection("client")]
    public class HelperTests
    {
        /// <summary>
        /// TryReadDic returns false on a missing key or a wrong type, and then leaves the default.
        /// TryParse casts without checking, so a boxed int read as long throws.
        /// </summary>
        [Fact]
        public void GameUtils_ReadsTypedValuesFormatsTimeAndColoursMoney()
        {
            var dic = new Dictionary<byte, object> { { 1, 5 } };
            Assert.True(dic.TryReadDic(1, out int five));
            Assert.Equal(5, five);
            Assert.False(dic.TryReadDic(1, out string wrongType));
            Assert.Null(wrongType);
            Assert.False(dic.TryReadDic(2, out int missing));
            // Unboxing needs the exact type: a boxed int cannot be read as long.
            Assert.Throws<InvalidCastException>(() => dic.TryParse(1, out long _));

            // 90061 = 86400 + 3600 + 60 + 1, which is one day plus 01:01:01. Zero still prints the
            // time part.
            Assert.Equal("1天01:01:01", GameUtils.SecondFormat(90061));
            Assert.Equal("00:00:00", GameUtils.SecondFormat(0));

            // 12345678 is written with group separators and gets 千万颜色. A small sum such as 999
            // stays white.
            GameUtils.FormatMoney(12345678, out var text, out var colour);
            Assert.Equal(12345678.ToString("N0"), text);
            Assert.Equal(GameUtils.千万颜色, colour);
            GameUtils.FormatMoney(999, out _, out colour);
            Assert.Equal(Color.white, colour);
        }

        [Fact]
        public void VectorConverter_MapsTheServerPlaneToTheGround()
        {
            // The server's plane (X, Y) becomes Unity's ground (x, 0, z). On the way back the
            // height, 9 here, is dropped.
            Assert.Equal(new Vector3(2, 0, 5), new Vector(2, 5).VectorToVector2());
            var back = new Vector3(2, 9, 5).Vector2ToVector();
            Assert.Equal((2f, 5f), (back.X, back.Y));
        }

        [Fact]
        public void GameLog_PrefixesTheCallingClass()
        {
            // Console.Out is shared by the whole process, so it is put back in finally even when
            // logging throws.
            var saved = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { GameLog.Info("hello {0}", 1); }
            finally { Console.SetOut(saved); }
            Assert.Contains("HelperTests - hello 1", log.ToString());
        }

        [Fact]
        public void Triangulator_CutsAPolygonIntoTriangles()
        {
            var square = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            var indices = new Triangulator(square).Triangulate();
            // A convex square cuts into two triangles: six indices that use all four corners.
            Assert.Equal(6, indices.Length);
            Assert.Equal(new[] { 0, 1, 2, 3 }, new SortedSet<int>(indices));
            // Fewer than three points give no triangle.
            Assert.Empty(new Triangulator(new[] { new Vector2(0, 0), new Vector2(1, 0) }).Triangulate());
        }

        [Fact]
        public void EventAndResponseFactories_BuildTheClassNamedByTheCode()
        {
            var parms = new Dictionary<byte, object> { { 1, new Vector(3, 4) } };
            Assert.True(EventFactory.TryGetEvent((byte)EventCode.TeleportToTargetPosition, parms, out var e));
            var teleport = Assert.IsType<TeleportToTargetPosition>(e);
            Assert.Equal(3f, teleport.Position.X);
            // The event holds the very dictionary it was built from, not a copy.
            Assert.Same(parms, teleport.Parameters);
            // A code with no event class yields false.
            Assert.False(EventFactory.TryGetEvent(250, parms, out _));

            var weapon = MongoDB.Bson.ObjectId.GenerateNewId();
            var reply = new Dictionary<byte, object> { { 2, weapon } };
            Assert.True(ResponseFactory.TryGetResponse((byte)OperationCode.PropList, reply, out var r));
            Assert.Equal(weapon, Assert.IsType<global::Components.Responses.PropList>(r).Weapon);
            Assert.Same(reply, r.Parameters);
        }

        [Fact]
        public void CommonTools_WeekBoundsStripTagsAndCutBetweenMarkers()
        {
            Assert.Equal(DayOfWeek.Monday, Hope.Common.Protocol.CommonTools.WeekStartTime.DayOfWeek);
            // The bounds are read from the clock, so the check holds only if the current moment
            // lies in this week.
            Assert.True(Hope.Common.Protocol.CommonTools.WeekStartTime <= DateTime.Now && DateTime.Now < Hope.Common.Protocol.CommonTools.WeekEndTime);
            // A script's body goes along with its tags, and &nbsp; becomes a space.
            Assert.Equal("标题 正文", Hope.Common.Protocol.CommonTools.RemoveHTMLTags("<script>x()</script><b>标题</b>&nbsp;正文"));
            Assert.Throws<Exception>(() => Hope.Common.Protocol.CommonTools.RemoveHTMLTags(null));
            // The markers are regex patterns, so the brackets are escaped.
            Hope.Common.Protocol.CommonTools.MidStrEx_New("<p>码：[123]</p>", "\\[", "\\]", out _, out var link);
            Assert.Equal("123", link);
        }
    }
}
