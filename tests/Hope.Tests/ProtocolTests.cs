using System;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Xunit;

namespace Hope.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void NetworkDataContract_RoundTripsAnEntityUnderItsWireCodes()
        {
            var source = new FactionCandidate
            {
                OwnerId = ObjectId.GenerateNewId(),
                PlayerName = "张三",
                PlayerLevel = 12,
                PlayerRace = RaceTypeCode.魔族,
                FactionId = ObjectId.GenerateNewId(),
                CreatedAt = new DateTime(2024, 5, 6, 7, 8, 9),
            };

            // Each member is keyed by its wire code as a byte.
            var dic = NetworkDataContract<FactionCandidate>.Serialize(source);
            Assert.Equal("张三", dic[(byte)FactionCandidateCode.PlayerName]);
            Assert.Equal(source.FactionId, dic[(byte)FactionCandidateCode.FactionId]);

            // Deserialize fills the object it is given, and the test reads the result from the
            // return value.
            var copy = NetworkDataContract<FactionCandidate>.Deserialize(dic, new FactionCandidate());
            Assert.Equal(source.OwnerId, copy.OwnerId);
            Assert.Equal(source.PlayerLevel, copy.PlayerLevel);
            Assert.Equal(source.PlayerRace, copy.PlayerRace);
            Assert.Equal(source.CreatedAt, copy.CreatedAt);
        }

        [Fact]
        public void NetworkDataContract_ReadsAListMemberAsSerializeWritesItAndAsAnArray()
        {
            var source = new PlayerEntity { Gains = { new IntItem { Id = 1, V = 30 }, new IntItem { Id = 4, V = 7 } } };
            var dic = NetworkDataContract<PlayerEntity>.Serialize(source);
            var copy = NetworkDataContract<PlayerEntity>.Deserialize(dic, new PlayerEntity());
            Assert.Equal(new[] { (1, 30), (4, 7) }, copy.Gains.Select(g => ((int)g.Id, g.V)));

            // Key 11 carries Gains. Replacing the serialized value with a plain array checks that
            // the array shape is read as well.
            dic[11] = source.Gains.ToArray();
            Assert.Equal(2, NetworkDataContract<PlayerEntity>.Deserialize(dic, new PlayerEntity()).Gains.Count);
        }

        [Fact]
        public void FactionInvitation_BorrowsTheCandidateWireCodes()
        {
            var dic = NetworkDataContract<FactionInvitation>.Serialize(new FactionInvitation { CreatedAt = "2024-01-01" });
            // Only CreatedAt is set, yet all four codes appear, so members left at their defaults
            // still get a key.
            Assert.Equal(new byte[] { 0, 1, 5, 6 }, new System.Collections.Generic.SortedSet<byte>(dic.Keys));
        }

        [Fact]
        public void FastSerializer_RoundTripsARegisteredType()
        {
            var chess = new Chess { Name = "车", Id = ObjectId.GenerateNewId(), Postion = new Vector(1.5f, -2f) };
            // Deserialize returns object, which is why the cast is needed.
            var copy = (Chess)FastSerializer<Chess>.Deserialize(FastSerializer<Chess>.Serialize(chess));
            Assert.Equal(chess.Name, copy.Name);
            Assert.Equal(chess.Id, copy.Id);
            Assert.Equal(chess.Postion, copy.Postion);
        }

        [Fact]
        public void CustomProtocol_RoundTripsVectorsBoxesAndTimes()
        {
            var v = new Vector(1.25f, -3.5f, 7f);
            var bytes = CustomProtocol.SerializeVector(v);
            // Three floats of 4 bytes each make the 12 bytes.
            Assert.Equal(12, bytes.Length);
            Assert.Equal(v, (Vector)CustomProtocol.DeserializeVector(bytes));

            // The box takes per-axis extremes: from (5,1) and (2,8), Min is (2,1) and Max is
            // (5,8).
            var box = BoundingBox.CreateFromPoints(new[] { new Vector(5, 1), new Vector(2, 8) });
            var boxCopy = (BoundingBox)CustomProtocol.DeserializeBoundingBox(CustomProtocol.SerializeBoundingBox(box));
            Assert.Equal(new Vector(2, 1), boxCopy.Min);
            Assert.Equal(new Vector(5, 8), boxCopy.Max);

            // The time lies a whole number of seconds after StartTime, so it must come back
            // unchanged.
            var time = CustomProtocol.StartTime.AddSeconds(1700000000);
            Assert.Equal(time, (DateTime)CustomProtocol.DeserializeDateTime(CustomProtocol.SerializeDateTime(time)));
        }

        [Fact]
        public void BoundingBox_IntersectWithKeepsTheOverlap()
        {
            var a = new BoundingBox(new Vector(0, 0), new Vector(10, 10));
            var b = new BoundingBox(new Vector(4, -2) , new Vector(20, 6));
            // The overlap takes the larger Min and the smaller Max on each axis. That gives
            // (max(0,4), max(0,-2)) = (4,0) and (min(10,20), min(10,6)) = (10,6), so Size is
            // (6,6).
            var r = a.IntersectWith(b);
            Assert.Equal(new Vector(4, 0), r.Min);
            Assert.Equal(new Vector(10, 6), r.Max);
            Assert.Equal(new Vector(6, 6), r.Size);
        }
    }
}
