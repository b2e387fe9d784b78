/*
 * Contract for hymn storage: reading all hymns, one by id or those matching a search text, single
 * and bulk writes, an import of bundled hymns, and existence and count queries.
 */
using CyroLia.Infrastructure.Database.Entities;

namespace CyroLia.Infrastructure.Database;

public interface IHymnRepository
{
    Task<IReadOnlyList<HymnEntity>> GetAllAsync();
    Task<HymnEntity?> GetByIdAsync(int id);
    Task<IReadOnlyList<HymnEntity>> SearchAsync(string? searchText);
    Task AddAsync(HymnEntity hymn);
    Task UpdateAsync(HymnEntity hymn);
    Task DeleteAsync(int id);
    Task AddManyAsync(IEnumerable<HymnEntity> hymns);
    Task ImportBundledAsync(IEnumerable<HymnEntity> hymns);
    Task<bool> AnyAsync();
    Task<int> CountAsync();
}
