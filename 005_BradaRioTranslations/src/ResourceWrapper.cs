/*
 * Exposes one Translations instance, created with the wrapper, through a read-only property.
 */
namespace BradaRio.Translations
{
    public class ResourceWrapper
    {
        public Translations Translations => _translations;

        readonly Translations _translations = new Translations();
    }
}
