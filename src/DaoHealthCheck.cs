using System.Linq.Expressions;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.DependencyInjection;
using Privivio.Data.Extents;
using Privivio.Data.Models;

namespace Privivio.Data.HealthCheck;

/// <summary>
/// Dao type health check.
/// </summary>
/// <typeparam name="T">Type of the entity.</typeparam>
public class DaoHealthCheck<T> : IHealthCheck where T : class, IEntity, new()
{
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Construit une nouvelle instance de la classe <see cref="DaoHealthCheck{T}"/>.
    /// </summary>
    /// <param name="serviceProvider">A service provider.</param>
    public DaoHealthCheck(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <inheritdoc />
    public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, 
        CancellationToken cancellationToken = default)
    {
        // A fresh scope per check run lets scoped services such as the Dao resolve outside any
        // request; disposing it releases them when the check ends.
        using var lScope = _serviceProvider.CreateAsyncScope();

        var lDao = lScope.ServiceProvider.GetService<IDao>();

        if (lDao is null)
            return HealthCheckResult.Unhealthy("La Dao n'a pas été trouvée.");

        // The always-true predicate only asks whether any row of this type exists; the
        // cancellation token is not passed, and query errors reach the caller unchanged.
        var lEntity = await lDao.FirstOrDefaultAsync<T>(entity => true);

        // An empty table gives Degraded rather than Unhealthy, since the store answered.
        if (lEntity is null)
            return HealthCheckResult.Degraded($"Aucune donnée pour le type {typeof(T).Name} n'a été trouvée.");

        return HealthCheckResult.Healthy();
    }
}
