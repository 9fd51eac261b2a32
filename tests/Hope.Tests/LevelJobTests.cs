using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Stubs.GameServer;

namespace Hope.Tests
{
    /// <summary>Steps shared by the character and hero job tests: into the level, the server's pushes for event operations, what was sent.</summary>
    public abstract class LevelJobTests
    {
        protected readonly ClientFixture client;

        protected LevelJobTests(ClientFixture client) => this.client = client;

        /// <summary>Shipped meta ids: the gain 伤害 (shown as 攻击) of 35增益属性, the skill 横扫千军 of 27武将技能, the level 1 轩辕剑 of 45神兵 (its item id).</summary>
        protected const byte Attack = 15, Spell = 1;
        protected const short Sword = 15001;

        /// <summary>
        /// The gear on each of the five parts at level 30 (the 28装备 rows 青锋剑, 玉佩, 布衣, 布裤, 布靴, as the normal tab
        /// shows them): the weapon holding the given 神兵, the necklace the level 1 昆仑镜 of 46仙器 (its item id).
        /// </summary>
        protected static Dictionary<byte, object> Gear(short sword) => P((1, new[] { EquipmentPartTypeCode.武器, EquipmentPartTypeCode.项链,
            EquipmentPartTypeCode.衣服, EquipmentPartTypeCode.护腿, EquipmentPartTypeCode.靴子 }.Select(part => P((1, (byte)part), (2, (byte)30),
            (3, part == EquipmentPartTypeCode.武器 ? sword : (short)0), (4, part == EquipmentPartTypeCode.项链 ? (short)20001 : (short)0))).ToArray()));

        protected static readonly string[] GearNames = { "青锋剑", "玉佩", "布衣", "布裤", "布靴" };

        /// <summary>Logged in past the anti-addiction check, entered, and the level scene ready.</summary>
        protected void EnterLevel()
        {
            client.EnterLevel();
        }

        /// <summary>Runs test with the server answering each event operation by pushing the given sub-event, then restores the table.</summary>
        protected void WithEvents(Action test, params (OperationEventCode Op, SubEventCode Sub, Dictionary<byte, object> Parameters)[] replies)
        {
            var events = client.Replies.Events;
            var saved = replies.Select(r => (short)r.Op).Distinct().ToDictionary(c => c, c => events.TryGetValue(c, out var v) ? v : null);
            foreach (var group in replies.GroupBy(r => (short)r.Op))
                events[group.Key] = new Reply { Events = group.Select(r => client.Replies.SubEvent((short)r.Sub, r.Parameters)).ToList() };
            try { test(); }
            finally
            {
                foreach (var pair in saved)
                    if (pair.Value == null) events.Remove(pair.Key); else events[pair.Key] = pair.Value;
            }
        }

        /// <summary>A parameter table from key and value pairs.</summary>
        protected static Dictionary<byte, object> P(params (byte Key, object Value)[] pairs) => pairs.ToDictionary(p => p.Key, p => p.Value);
    }
}
