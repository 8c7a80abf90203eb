/*
 * Answers whether a camera passes this validator's check.
 */
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.Contract
{
    public interface ICameraValidator
    {
        bool CheckCamera(IVideoSourceProperties camera);
    }
}
