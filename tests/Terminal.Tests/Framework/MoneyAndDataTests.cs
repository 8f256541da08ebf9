/*
 * Checks the shared helpers the game screens use: cash formatting from cents, JSON ticket reading
 * with optional skipping of members that fail to convert, easing curves, the generic object pool,
 * grid index conversion and collection printing. The pool test uses a private Poolable type, so
 * the static pool for that type starts empty.
 */
using System;
using System.Collections.Generic;
using core.models;
using Newtonsoft.Json;
using ScriptsSharedByGames.Utils;
using UnityEngine;
using Xunit;

namespace Terminal.Tests.Framework
{
    public class MoneyAndDataTests
    {
        [Fact]
        public void CashIsFormattedAsTheScreensShowIt()
        {
            // Amounts are in cents, with a dot for thousands and a comma for decimals, so 123456
            // becomes 1.234,56.
            Assert.Equal("R$ 1.234,56", 123456.FormatCash());
            Assert.Equal("R$ 0,00", PulltabsUtility.FormatCash(0));
            // The minus sign goes before the currency symbol.
            Assert.Equal("-R$ 1,50", (-150).FormatCash());
            // With the flag set, a whole amount drops its ",00" (2500 gives R$ 25), but cents stay
            // (2550 gives R$ 25,50).
            Assert.Equal("R$ 25", PulltabsUtility.FormatCash(2500, true));
            Assert.Equal("R$ 25,50", PulltabsUtility.FormatCash(2550, true));
            Assert.Equal("R$1.234,56", MoneyFormatter.formatWithoutSpace(123456));
            Assert.Equal("R$ 7,05", Alrito.PullTabsCommon.PulltabsUtility.FormatCash(705));
        }

        private const string Ticket = @"{
            ""ticket"": { ""total_prize"": 1500, ""barcode"": ""123"" },
            ""play"": {
                ""symbols"": [[""s1"", ""WILD"", ""s1""]],
                ""prizes"": [{ ""prize"": 1000, ""kind"": ""line"" }, { ""prize"": 500, ""kind"": ""IRISH_SYMBOL"" }],
                ""freeplay_multiplier"": 2,
                ""freeplays"": [{ ""play"": { ""symbols"": [[""s2""]], ""prizes"": [{ ""prize"": 0, ""kind"": ""LevelUp"" }] } }]
            }
        }";

        [Fact]
        public void TicketDeserializesIntoTheModelAndBadMembersAreSkippedOnlyWhenAsked()
        {
            SampleTicketModel ticket = PulltabsUtility.Deserialize<SampleTicketModel>(Ticket, true);
            Assert.Equal(1500, ticket.ticket.total_prize);
            Assert.Equal(new[] { "s1", "WILD", "s1" }, ticket.play.symbols[0]);
            Assert.Equal("IRISH_SYMBOL", ticket.play.prizes[1].kind);
            Assert.Equal(2, ticket.play.freeplay_multiplier);
            Assert.Equal("LevelUp", ticket.play.freeplays[0].play.prizes[0].kind);
            Assert.Equal("s2", ticket.play.freeplays[0].play.symbols[0][0]);
            // A play without freeplay_multiplier reads it as null, so that member is nullable
            // rather than defaulting to 0.
            Assert.Null(PulltabsUtility.Deserialize<SampleTicketModel>(@"{ ""play"": { } }").play.freeplay_multiplier);

            string bad = Ticket.Replace("\"total_prize\": 1500", "\"total_prize\": \"lots\"");
            // With skipping, the unconvertible total_prize stays at its default 0 while the prizes
            // still read. Without skipping, the whole read throws, and ThrowsAny accepts any
            // JsonException subtype.
            Assert.Equal(0, PulltabsUtility.Deserialize<SampleTicketModel>(bad, true).ticket.total_prize);
            Assert.Equal(1000, PulltabsUtility.Deserialize<SampleTicketModel>(bad, true).play.prizes[0].prize);
            Assert.ThrowsAny<JsonException>(() => PulltabsUtility.Deserialize<SampleTicketModel>(bad));
        }

        [Fact]
        public void EveryEasingRunsFromZeroToOneInItsShape()
        {
            foreach (EaseStyle style in Enum.GetValues(typeof(EaseStyle)))
            {
                Assert.Equal(0f, Interpolator.Get(style).Evaluate(0f), 4);
                Assert.Equal(1f, Interpolator.Get(style).Evaluate(1f), 4);
                // Each sample, 0.1 after the one before, must be no lower than it, so no style may
                // run backwards.
                for (float t = 0.1f; t < 1f; t += 0.1f)
                    Assert.True(Interpolator.Ease(style, t) >= Interpolator.Ease(style, t - 0.1f), style + " goes back at " + t);
                string name = style.ToString();
                float quarter = Interpolator.Ease(style, 0.25f);
                // InOut is tested first because those names also end in "Out". At 0.25, In styles
                // must lag the straight line and Out styles must lead it.
                if (name.EndsWith("InOut"))
                    Assert.Equal(0.5f, Interpolator.Ease(style, 0.5f), 4);
                else if (name.EndsWith("In"))
                    Assert.True(quarter < 0.25f, name);
                else if (name.EndsWith("Out"))
                    Assert.True(quarter > 0.25f, name);
            }
            Assert.Equal(0.25f, Interpolator.Ease(EaseStyle.Linear, 0.25f));
            Assert.Equal(Interpolator.Ease(EaseStyle.QuadOut, 0.3f), Interpolator.Ease(EaseStyle.EaseQuadOut, 0.3f));
            // A curve from (0,0) to (1,2) is expected to give 0.5 at 0.25, the point on the
            // straight line between its keys.
            Assert.Equal(0.5f, Interpolator.Get(new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 2))).Evaluate(0.25f));
        }

        /// <summary>
        /// Release despawns the object itself, and cleared counts ClearReferences calls to show how
        /// many returns took effect.
        /// </summary>
        private class Poolable : IPoolableObject
        {
            public bool isReleased { get; set; }
            public bool isPooled { get; set; }
            public int cleared;
            public void Release() => ObjectPoolManager<Poolable>.Despawn(this);
            public void ClearReferences() => cleared++;
        }

        [Fact]
        public void PoolHandsBackWhatWasReturnedAndTakesNothingTwice()
        {
            Poolable first = ObjectPoolManager<Poolable>.Spawn();
            Poolable second = ObjectPoolManager<Poolable>.Spawn();
            Assert.NotSame(first, second);

            first.Release();
            // The second Release must be ignored, leaving one pooled entry with its references
            // cleared once.
            first.Release();
            Assert.Equal(1, ObjectPoolManager<Poolable>.Count);
            Assert.True(first.isPooled && first.isReleased);
            Assert.Equal(1, first.cleared);

            Assert.Same(first, ObjectPoolManager<Poolable>.Spawn());
            Assert.False(first.isPooled || first.isReleased);
            Assert.Equal(0, ObjectPoolManager<Poolable>.Count);
        }

        [Fact]
        public void GridIndexesCountRowByRowAndCollectionsPrintNested()
        {
            Vector2Int bounds = new Vector2Int(5, 3);
            // With width 5, index 7 is column 7 % 5 = 2 and row 7 / 5 = 1. Going the other way,
            // column 4, row 2 maps to 4 + 2 × 5 = 14.
            Assert.Equal(new Vector2Int(2, 1), GridExtensions.OneToBiDimensionalIterator(bounds, 7));
            Assert.Equal(14, GridExtensions.BiToOneDimensionalIterator(bounds, 4, 2));

            var prizes = new List<List<List<int>>> { new List<List<int>> { new List<int> { 1, 2 }, new List<int> { 3 } } };
            // Each nesting level is bracketed, and items are joined with ", " unless another
            // separator is given.
            Assert.Equal("[[1, 2], [3]]", prizes.Print());
            Assert.Equal("1\n2", new[] { 1, 2 }.Print("\n"));
            Assert.True(SymbolType.WILD.In(new[] { SymbolType.Wild, SymbolType.WILD }));
            // A null collection gives false rather than throwing.
            Assert.False(3.In(null));
        }
    }
}
