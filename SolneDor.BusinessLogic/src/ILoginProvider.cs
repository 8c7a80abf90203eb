/*
 * Declares a login call whose result is a string with two byte arrays.
 */
using System;
using SolneDor.Base;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface ILoginProvider
    {
        MethodResult<Tuple<String, byte[], byte[]>> Login();
    }
}
