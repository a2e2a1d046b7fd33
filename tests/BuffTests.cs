/*
 * Checks buffs on characters from CharacterTests.Npc. A buff changes its stat once when added,
 * counts down with Engine.Step, and is undone on expiry or removal, while one made without a
 * duration never expires. Every concrete Buff subclass must also survive a protobuf-net round trip
 * as its own class, with its values intact.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ProtoBuf;
using UnityEngine;
using Xunit;

public class BuffTests
{
    public BuffTests() { Engine.Reset(); }

    [Fact]
    public void BuffChangesItsStatOnceCountsDownAndIsUndoneOnExpiry()
    {
        var npc = CharacterTests.Npc(100, 10);
        var stats = (CharacterStats)npc.Stats;
        int changes = 0;
        npc.BuffsChanged += c => changes++;
        var buff = new ArmorBuff(new UsableItem(), 1.0f) { Armor = 7 };

        // The same instance added twice must apply once: armor 7, one buff and one BuffsChanged.
        npc.AddBuff(buff);
        npc.AddBuff(buff);
        Assert.Equal(7, stats.Armor);
        Assert.Equal(1, npc.BuffCount);
        Assert.Equal(1, changes);

        // Five 0.1 s steps of a 1 s buff put Progress near 0.5. Six more reach 1.1 s, past expiry,
        // which raises BuffsChanged a second time.
        for (int i = 0; i < 5; i++) Engine.Step(0.1f);
        Assert.InRange(buff.Progress, 0.4f, 0.6f);
        Assert.Equal(7, stats.Armor);

        for (int i = 0; i < 6; i++) Engine.Step(0.1f);
        Assert.Equal(0, stats.Armor);
        Assert.Equal(0, npc.BuffCount);
        Assert.Equal(2, changes);
    }

    [Fact]
    public void RemovingABuffUndoesItAndABuffWithoutDurationLasts()
    {
        var npc = CharacterTests.Npc(100, 10);
        var stats = (CharacterStats)npc.Stats;
        var power = new PowerBuff(new Skill()) { AttackPower = 10, SpellPower = 3 };
        var life = new LifeAndDeathBuff(new Skill(), 5.0f) { LifeOnHit = 4 };
        npc.AddBuff(power);
        npc.AddBuff(life);
        // 100 steps make 10 s: the 5 s life buff is gone, and the power buff, built without a
        // duration, remains at index 0.
        for (int i = 0; i < 100; i++) Engine.Step(0.1f);
        Assert.Equal(10, stats.AttackPower);
        Assert.Equal(0, stats.LifeOnHit);
        Assert.Same(power, npc.GetBuff(0));

        // Index 7 is out of range and is expected to leave the one buff in place.
        npc.RemoveBuff(7);
        Assert.Equal(1, npc.BuffCount);
        npc.RemoveBuff(0);
        Assert.Equal(0, stats.AttackPower);
        Assert.Equal(0, stats.SpellPower);
        Assert.Equal(0, npc.BuffCount);
    }

    [Fact]
    public void EveryBuffComesBackFromProtobufAsItsOwnClassWithItsValues()
    {
        Type[] buffTypes = typeof(Buff).Assembly.GetTypes().Where(t => typeof(Buff).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
        Assert.True(buffTypes.Length >= 12);
        foreach (Type type in buffTypes)
        {
            // Uses the (UsableItem, float) constructor with 30 s when the type has one, and
            // (UsableItem) otherwise.
            var buff = (Buff)(type.GetConstructor(new[] { typeof(UsableItem), typeof(float) }) != null
                ? Activator.CreateInstance(type, new UsableItem(), 30.0f)
                : Activator.CreateInstance(type, new UsableItem()));
            int value = 3;
            // Writable properties declared below Buff get 3, 4, 5 … in turn, so each holds a
            // distinct value; HideInUI and one Update change base state too.
            PropertyInfo[] settable = type.GetProperties().Where(p => p.CanWrite && p.DeclaringType != typeof(Buff)).ToArray();
            foreach (PropertyInfo p in settable) p.SetValue(buff, Convert.ChangeType(value++, p.PropertyType));
            buff.HideInUI = true;
            buff.Update();

            var stream = new MemoryStream();
            // Serialized as Buff, so the GetType assert shows that the subtype came back; every
            // public property, inherited ones included, is then compared.
            Serializer.Serialize<Buff>(stream, buff);
            stream.Position = 0;
            Buff copy = Serializer.Deserialize<Buff>(stream);

            Assert.Equal(type, copy.GetType());
            foreach (PropertyInfo p in type.GetProperties())
                Assert.Equal(p.GetValue(buff), p.GetValue(copy));
        }
    }
}
