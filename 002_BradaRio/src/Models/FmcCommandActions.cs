/*
 * Names three Fmc command actions, numbered 0 to 2 in declaration order.
 */
namespace BradaRio.Models
{
    public enum FmcCommandActions
    {
        Found,
        Done,
        Undo
    }
}
