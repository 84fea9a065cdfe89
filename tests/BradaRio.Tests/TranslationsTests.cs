/*
 * Checks that a translation key reads back as its English text.
 */
using Xunit;

namespace BradaRio.Tests
{
    public class TranslationsTests
    {
        [Fact]
        public void KeyReadsBackAsItsEnglishText()
        {
            Assert.Equal("Sort by", BradaRio.Translations.Translations.SortBy);
        }
    }
}
