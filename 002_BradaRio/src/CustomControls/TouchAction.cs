/*
 * Touch phases with fixed numeric values: Up 0, Down 1, Move 2, Cancel 3.
 */
namespace BradaRio.CustomControls
{
    public enum TouchAction
    {
        Up = 0,
        Down = 1,
        Move = 2,
        Cancel = 3,
    }
}
