namespace Ixletor.Db.Services;

/// <summary>Called after a commit that changed an entity of type <typeparamref name="T"/>.</summary>
public interface IHandleUpdate<T>
{
    Task HandleUpdate(T entity);
}
