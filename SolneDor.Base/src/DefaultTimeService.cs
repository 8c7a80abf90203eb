/*
 * Returns the local DateTime.Now on each read of Now.
 */
using System;

#pragma warning disable 1591

namespace SolneDor.Base
{
  public class DefaultTimeService : ITimeService
  {
    public DateTime Now
    {
      get { return DateTime.Now; }
    }
  }
}
