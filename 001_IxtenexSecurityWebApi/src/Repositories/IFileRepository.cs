/*
 * Contract to store a file name, get one file by id, and list the names under a parent id.
 */
namespace Ixtenex.Security.WebApi.Repositories
{
    public interface IFileRepository
    {
        Task<bool> InsertFile(string fileName);

        Task<string> GetFile(int id);

        Task<List<string>> GetFilesByParentId(int id);

    }
}
