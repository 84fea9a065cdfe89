/*
 * Request to update animals; incremental sync stays on unless false is passed.
 */
namespace BradaRio.Handlers
{
    public class UpdateAnimalsCommand
    {
        public UpdateAnimalsCommand(bool useIncrementalSync = true)
        {
            UseIncrementalSync = useIncrementalSync;
        }

        public bool UseIncrementalSync { get; }
    }
}
