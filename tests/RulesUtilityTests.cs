// Rules of Utility and Extensions.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesUtilityTests : RulesBase
{
    // Corners top-left, top-right, bottom-right, bottom-left (clockwise), or the other way round.
    static Quadrilateral Box(float x0, float y0, float x1, float y1, bool counterClockwise = false)
    {
        var (a, b, c, d) = (new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0), new Vector3(x0, y0));
        return counterClockwise ? new Quadrilateral(a, d, c, b) : new Quadrilateral(a, b, c, d);
    }

    // A quad wholly inside the other overlaps it, whichever is inside and however its corners run.
    [Fact]
    public void QuadsIntersectByCornerInside()
    {
        var outer = Box(0, 0, 10, 10);
        Assert.True(Utility.QuadsIntersect(outer, Box(4, 4, 6, 6)));
        Assert.True(Utility.QuadsIntersect(Box(4, 4, 6, 6), outer));
        Assert.True(Utility.QuadsIntersect(Box(0, 0, 10, 10, true), Box(4, 4, 6, 6, true)));
        Assert.False(Utility.QuadsIntersect(outer, Box(20, 20, 30, 30)));
    }

    // A plus shape overlaps though no corner lies inside; bars whose sides would only cross if extended do not.
    [Fact]
    public void QuadsIntersectBySidesCrossing()
    {
        var bar = Box(0, 4, 10, 6);
        Assert.True(Utility.QuadsIntersect(bar, Box(4, 0, 6, 10)));
        Assert.False(Utility.QuadsIntersect(bar, Box(4, 7, 6, 17)));
        Assert.False(Utility.QuadsIntersect(bar, Box(12, 0, 14, 10)));
    }

    // MapRange maps linearly from one range onto the other; an empty source range gives 0.
    [Fact]
    public void MapRangeIsLinearAndZeroForEmptySource()
    {
        Assert.Equal(4f, Utility.MapRange(0.3f, 0.1f, 0.5f, 3f, 5f), 3);
        Assert.Equal(0f, Utility.MapRange(3, 2, 2, 5, 9));
    }

    // GetTextClean cuts at the first '%' and leaves a text without one as it is.
    [Fact]
    public void GetTextCleanCutsAtFirstPercent()
    {
        Assert.Equal("Hello", Utility.GetTextClean("Hello%x%y"));
        Assert.Equal("", Utility.GetTextClean("%abc"));
        Assert.Equal("No mark", Utility.GetTextClean("No mark"));
    }

    // Translate gives the term's text in the current language; a missing term logs an error and gives "".
    [Fact]
    public void TranslateLogsMissingTerm()
    {
        Assert.Equal("Duly noted!", Utility.Translate("Trial/SmallAdvocate5"));
        Assert.DoesNotContain("error:", Out.ToString());
        Assert.Equal("", Utility.Translate("Trial/no_such_term"));
        Assert.Contains("error: translation not found:Trial/no_such_term", Out.ToString());
    }

    // WaitForAllCoroutines ends when the last of its coroutines ends; with none it ends at once.
    [Fact]
    public void WaitForAllCoroutinesEndsWithTheLast()
    {
        var host = new GameObject("Host").AddComponent<RulesProbe>();
        var done = false;
        IEnumerator Wait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }
        IEnumerator All()
        {
            yield return host.WaitForAllCoroutines(new List<IEnumerator> { Wait(0.2f), Wait(0.5f) });
            done = true;
        }
        host.StartCoroutine(All());
        Host.Run(0.4f);
        Assert.False(done);
        Host.Run(0.2f);
        Assert.True(done);
        Assert.False(host.WaitForAllCoroutines(new List<IEnumerator>()).MoveNext());
    }
}
