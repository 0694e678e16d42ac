namespace Privivio.Data.Models;

/// <summary>
/// Marks a persisted entity.
/// </summary>
public interface IEntity
{
}
