using System.Collections;
using System.Linq;
using HIDClass;
using Xunit;

namespace DraviLor.Tests
{
    /// <summary>The rules the jobs rest on; the countdown, the factory ID and the two command sets are in JobTests.</summary>
    public class RuleTests
    {
        [Fact]
        public void StrToIntSkipsAMalformedEntry()
        {
            using (var form = new FrmMain())
            {
                var list = (ArrayList)Ui.Call(form, "strToInt", new ArrayList { "1a81:1701", "1a81", "046a:c090" });
                Assert.Equal(new[] { "6785:5889", "1130:49296" }, list.Cast<intvp>().Select(vp => vp.vid + ":" + vp.pid));
            }
        }

        [Fact]
        public void SetmidproGivesSixDistinctBytesOfOneLowAndOneHighNibble()
        {
            using (var form = new FrmMain())
            {
                for (int run = 0; run < 50; run++)
                {
                    byte[] id = form.Setmidpro();
                    Assert.Equal(6, id.Distinct().Count());
                    Assert.All(id, b => Assert.True(Low(b >> 4) && High(b & 15) || High(b >> 4) && Low(b & 15), b.ToString()));
                }
            }
        }

        static bool Low(int nibble) => nibble >= 2 && nibble <= 6;

        static bool High(int nibble) => nibble >= 9 && nibble <= 13;
    }
}
