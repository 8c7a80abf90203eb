/*
 * Answers whether one entity type equals or descends from another, using a type tree handed in
 * through Init on the shared Instance. IsEqualOrSubtypeOf walks up the tree one parent at a time
 * through GetParentEntityType and caches each answer per super type under _cacheLock. A parent of
 * -1 ends the walk, so a tree that has not been loaded yields false for every pair that is not
 * equal.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public class EntityTypeHierarchy : IEntityTypeCheck
	{
		public static EntityTypeHierarchy Instance = new EntityTypeHierarchy();
		private static ILogger Log = LoggerFactory.GetLogger(typeof(EntityTypeHierarchy));

		private Version _version;
		private GenericTree<long> _tree;
		private List<long> _unknownTypes;
		/// <summary>
		/// Keyed first by super type, then by the type checked, holding the computed answer.
		/// </summary>
		private Dictionary<long, Dictionary<long, bool>> _cache;
		private object _cacheLock;

		private EntityTypeHierarchy()
		{
			_version = new Version(0, 0, 0);
			_unknownTypes = new List<long>();
			_cache = new Dictionary<long, Dictionary<long, bool>>(256);
			_cacheLock = new object();
		}

		public void Init(Version version, GenericTree<long> hierarchy)
		{
			// Only a strictly newer version replaces the tree, so an equal or older hierarchy is
			// ignored; the cache is rebuilt because its answers came from the old tree.
			if (version > _version)
			{
				_version = version;
				_tree = hierarchy;
				lock (_cacheLock)
				{
					_cache = new Dictionary<long, Dictionary<long, bool>>(256);
				}
			}
		}

		public void Clear()
		{
			// Resetting the version lets the next Init take any hierarchy again; _tree itself
			// stays until then.
			_version = new Version(0, 0, 0);
			_unknownTypes = new List<long>();
			lock (_cacheLock)
			{
				_cache = new Dictionary<long, Dictionary<long, bool>>(256);
			}
		}

		public ICollection<EntityType> GetSubTree(EntityType startType)
		{
			List<long> result = new List<long>(_tree.GetSubTree((long)startType));
			return result.ConvertAll(l => (EntityType)l);
		}

		public ICollection<long> GetSubTree(long startNode)
		{
			return _tree.GetSubTree(startNode);
		}

		public bool IsEqualOrSubtypeOf(EntityType superType, EntityType typeToCheck)
		{
			return IsEqualOrSubtypeOf((long)superType, (long)typeToCheck);
		}

		public bool IsEqualOrSubtypeOf(long superType, long typeToCheck)
		{
			if (typeToCheck == superType)
			{
				return true;
			}

			// Negative values, including the -1 that GetParentEntityType returns at the root, stop
			// the recursion.
			if (typeToCheck < 0)
			{
				return false;
			}

			bool value;
			lock (_cacheLock)
			{
				Dictionary<long, bool> dict;
				if (_cache.TryGetValue(superType, out dict) && dict.TryGetValue(typeToCheck, out value))
				{
					return value;
				}
			}

			// The lock is not held while recursing, so two threads can compute the same pair; the
			// ContainsKey checks below keep the second Add from throwing. Example with 5 under 3
			// under 1: checking (1, 5) recurses to (1, 3), then (1, 1), which is true, and caches
			// true for 3 and 5.
			value = IsEqualOrSubtypeOf(superType, GetParentEntityType(typeToCheck));
			lock (_cacheLock)
			{
				Dictionary<long, bool> dict;
				if (!_cache.ContainsKey(superType))
				{
					dict = new Dictionary<long, bool>(256);
					_cache.Add(superType, dict);
				}
				else
				{
					dict = _cache[superType];
				}
				if (!dict.ContainsKey(typeToCheck))
				{
					dict.Add(typeToCheck, value);
				}
			}
			return value;
		}

		public EntityType GetParentEntityType(EntityType entityType)
		{
			return (EntityType)GetParentEntityType((long)entityType);
		}

		public long GetParentEntityType(long entityType)
		{
			if (_tree == null)
			{
				return -1;
			}

			long? retVal = _tree.GetParent(entityType);
			// A parent that is not a defined EntityType value counts as no parent; each such type
			// is logged only once.
			if (retVal != null && Enum.IsDefined(typeof(SolneDor.Base.EntityType), retVal.Value))
			{
				return retVal.Value;
			}
			else if (!_unknownTypes.Contains(entityType))
			{
				Log.Info("GetParentEntityType", "No parent for " + entityType.ToString());
				_unknownTypes.Add(entityType);
			}

			return -1;
		}
	}
}
