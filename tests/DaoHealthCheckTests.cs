/*
 * Runs the "dao" health check through a full service container, expecting Healthy when the
 * registered data access object holds an Item, Degraded when it holds none, and Unhealthy when
 * none is registered. ListDao answers queries from memory by keeping rows of the requested type
 * and applying the predicate.
 */
using System.Linq.Expressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Privivio.Data.Extents;
using Privivio.Data.HealthCheck;
using Privivio.Data.Models;
using Xunit;

namespace Privivio.Data.Tests;

public class Item : IEntity { }

/// <summary>
/// In-memory Dao over a list, standing for the caller's own.
/// </summary>
public class ListDao(IEnumerable<IEntity> rows) : IDao
{
    /// <summary>
    /// OfType skips rows of other types, and compiling the expression lets a plain list answer the
    /// query.
    /// </summary>
    public Task<T?> FirstOrDefaultAsync<T>(Expression<Func<T, bool>> predicate) where T : class, IEntity, new()
        => Task.FromResult(rows.OfType<T>().FirstOrDefault(predicate.Compile()));
}

public class DaoHealthCheckTests
{
    [Theory]
    [InlineData(true, 1, HealthStatus.Healthy)]
    [InlineData(true, 0, HealthStatus.Degraded)]
    [InlineData(false, 0, HealthStatus.Unhealthy)]
    public async Task ReportsWhatTheDaoHolds(bool withDao, int rows, HealthStatus expected)
    {
        var services = new ServiceCollection().AddLogging();
        // Leaving IDao unregistered is the case expected to be Unhealthy.
        if (withDao)
            services.AddScoped<IDao>(_ => new ListDao(Enumerable.Repeat(new Item(), rows)));
        services.AddHealthChecks().AddCheck<DaoHealthCheck<Item>>("dao");
        await using var provider = services.BuildServiceProvider();

        var report = await provider.GetRequiredService<HealthCheckService>().CheckHealthAsync();

        Assert.Equal(expected, report.Entries["dao"].Status);
    }
}
