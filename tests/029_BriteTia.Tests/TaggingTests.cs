using Pass.AddIn.Core;
using PassHost;
using Xunit;

namespace BriteTia.Tests
{
    public class TaggingTests
    {
        static Host Host => HtmlParserTests.Host;
        static LoadedAddIn AddIn => HtmlParserTests.AddIn;

        static string Tag(string text, enmTagReasons reason = enmTagReasons.InAScriptingContext, enmTagMode mode = enmTagMode.fullcontextmode)
        {
            return Host.Tag(AddIn, text, reason, mode);
        }

        static string Untag(string tagged, enmTagReasons reason = enmTagReasons.InAScriptingContext, enmTagMode mode = enmTagMode.fullcontextmode)
        {
            return Host.Untag(AddIn, tagged, reason, mode);
        }

        [Fact]
        public void TagString_TurnsTagsAndEntitiesIntoHostTags_AndUntagStringPutsThemBack()
        {
            const string text = "Click <a href=\"x.htm\">here</a> &amp; <img src=\"a.png\"/> Caf&eacute;<br>";

            string tagged = Tag(text);

            Assert.Equal("Click \u0002s0101ca>\u0004x:=<a\u0004e: href=\"x.htm\"\u0004x:=>\u0003here\u0002e0101n<a\u0004x:=</a\u0004x:=>\u0003 "
                + "\u0002p0200camp\u0004x:=&amp;\u0003 \u0002p0300c<img>\u0004x:=<img\u0004e: src=\"a.png\"\u0004x:=/>\u0003 Caf&eacute;"
                + "\u0002p0400c<br>\u0004x:=<br\u0004x:=>\u0003", tagged);
            Assert.Equal(text, Untag(tagged));
        }

        [Theory]
        [InlineData("<font size=2>x</font>", "<font size=\"2\">x</font>")]
        [InlineData("<a href=x.htm title=Hi>x</a>", "<a href=\"x.htm\" title=\"Hi\">x</a>")]
        [InlineData("<td nowrap>x</td>", "<td nowrap>x</td>")]
        [InlineData("<input type='checkbox' checked/>", "<input type='checkbox' checked/>")]
        public void TagString_UnquotedAndValuelessAttributes_SurviveTheRoundTrip(string text, string expected)
        {
            Assert.Equal(expected, Untag(Tag(text)));
        }

        [Fact]
        public void TagString_ForReview_MakesTheOneTranslatableAttributeEditable()
        {
            string tagged = Tag("<a href=\"x.htm\" title=\"Next\">go</a>", enmTagReasons.TAGFORREVIEW);

            Assert.StartsWith("\u0002s0101ca>\u0004x:=<a href=\"x.htm\" title=\"\u0004e:=Next\u0004x:=\"\u0004x:=>\u0003go", tagged);
            Assert.Equal("<a href=\"x.htm\" title=\"Übersicht\">go</a>", Untag(tagged.Replace("e:=Next", "e:=Übersicht"), enmTagReasons.TAGFORREVIEW));
        }

        [Fact]
        public void TagString_NestedSameTags_PairEachStartWithItsOwnEnd()
        {
            string tagged = Tag("<b>a<b>b</b></b>");

            Assert.Equal("\u0002s0101cb>\u0004x:=<b\u0004x:=>\u0003a\u0002s0202cb>\u0004x:=<b\u0004x:=>\u0003b"
                + "\u0002e0202n<b\u0004x:=</b\u0004x:=>\u0003\u0002e0101n<b\u0004x:=</b\u0004x:=>\u0003", tagged);
        }

        [Fact]
        public void StateSave_KeepsNbspAsCharacter_AndTadpoleWritingPassesThrough()
        {
            string saved = Tag("a&nbsp;b", enmTagReasons.TAG_STATESAVE);

            Assert.Equal("a\u00A0b", saved);
            Assert.Equal("a&nbsp;b", Untag(saved, enmTagReasons.TAG_STATESAVE));
            Assert.Equal("<b>x</b>", Tag("<b>x</b>", enmTagReasons.TAGFORPREVIEW, enmTagMode.TAG_TADPOLE));
        }
    }
}
