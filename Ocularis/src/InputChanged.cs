/*
 * Handler signature receiving the changed input and its new INPUT_TRANSITION value.
 */
namespace Ocularis
{
    public delegate void InputChanged(IInput input, INPUT_TRANSITION newvalue);
}
