/*
 * View model contract whose SetState takes an action typed to a class that implements IViewModel.
 */
using System;

namespace Helium.App.Helpers.View;

public interface IViewModel
{
    void SetState<T>(Action<T> action) where T : class, IViewModel;
}
