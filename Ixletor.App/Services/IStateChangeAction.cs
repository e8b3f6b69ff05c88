namespace Ixletor.App.Services;

/// <summary>Marks an action StateContainer.Apply takes.</summary>
public interface IStateChangeAction
{
}
