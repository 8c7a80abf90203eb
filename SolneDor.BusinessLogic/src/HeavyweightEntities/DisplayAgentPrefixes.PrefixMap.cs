/*
 * Holds a map from long keys to prefix strings; it starts empty.
 */
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class DisplayAgentPrefixes
  {
    public Dictionary<long, string> Prefixes = new Dictionary<long, string>();
  }
}
