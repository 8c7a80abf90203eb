/*
 * Repository whose lookups are delegates supplied at construction. Get passes the id to the
 * getById function and GetAll calls the getAll function, with nothing stored between calls.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace SolneDor.Base
{
  public class DefaultRepository<U, T> : IRepository<U, T>
  {
    private readonly Func<U, T> _getById;
    private readonly Func<IEnumerable<T>> _getAll;

    public DefaultRepository(Func<IEnumerable<T>> getAll, Func<U, T> getById)
    {
      _getAll = getAll;
      _getById = getById;
    }

    public T Get(U id)
    {
      return _getById.Invoke(id);
    }

    public IEnumerable<T> GetAll()
    {
      return _getAll.Invoke();
    }
  }
}
