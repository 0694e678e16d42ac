using System.Linq.Expressions;
using Privivio.Data.Models;

namespace Privivio.Data.Extents;

/// <summary>
/// Data access object, registered by the caller.
/// </summary>
public interface IDao
{
    /// <summary>
    /// Returns the first entity that matches the predicate, or null.
    /// </summary>
    Task<T?> FirstOrDefaultAsync<T>(Expression<Func<T, bool>> predicate) where T : class, IEntity, new();
}
