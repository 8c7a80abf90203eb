/*
 * Base for searches that report which of a set of searched entity IDs an entity references. A
 * subclass fixes the entity type and result type and lists the IDs the entity refers to. Search
 * intersects that list with the searched IDs and adds one result for each hit whose lightweight
 * entity exists, linking the found entity to the referencing one.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic
{
  internal abstract class SearchIn<T> : ISearchIn where T : HeavyweightEntity
  {
    private readonly EntityReferenceSearchResultType _searchResultType;

    protected SearchIn(EntityReferenceSearchResultType searchResultType)
    {
      _searchResultType = searchResultType;
    }

    protected abstract List<long> GetIdsToSearch(T entity);

    public bool IsType(object value)
    {
      return value is T;
    }

    /// <summary>
    /// The cast requires an entity of type T, so IsType should pass before Search is called.
    /// </summary>
    public void Search(IEntityRepository entityRepository, long[] searchIDs, HeavyweightEntity entity, List<EntityReferenceSearchResult> results)
    {
      var allIds = GetIdsToSearch((T) entity);
      var idsFound = FindTokensInList(allIds, searchIDs);
      AddEntityReferenceSearchResultForIds(entityRepository, results, entity, idsFound, _searchResultType);
    }

    private static void AddEntityReferenceSearchResultForIds(IEntityRepository entityRepository, List<EntityReferenceSearchResult> results, HeavyweightEntity heavyEntity, List<long> ids, EntityReferenceSearchResultType type)
    {
      var entityHandle = entityRepository.GetLightweightEntity(heavyEntity.ID);
      foreach (var id in ids)
      {
        // IDs with no lightweight entity in the repository produce no result.
        var searchedHandle = entityRepository.GetLightweightEntity(id);
        if (searchedHandle != null)
        {
          results.Add(new EntityReferenceSearchResult(type, searchedHandle, entityHandle));
        }
      }
    }

    private static List<long> FindTokensInList(List<long> list, IEnumerable<long> searchTokens)
    {
      // Keeps the order and repeats of searchTokens. Example: list [3,5] and tokens [5,9,5] give
      // [5,5].
      return searchTokens.Where(token => list.Contains(token)).ToList();
    }
  }
}
