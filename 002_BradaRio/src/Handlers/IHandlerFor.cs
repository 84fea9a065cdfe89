/*
 * Contract for an asynchronous handler that processes one command of type T.
 */
using System.Threading.Tasks;

namespace BradaRio.Handlers
{
    internal interface IHandlerFor<T>
    {
        Task Handle(T command);
    }
}
