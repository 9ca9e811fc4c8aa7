/*
 * Declares a parameterless delegate type that returns nothing.
 */
namespace SmartClient
{
    internal delegate void LoadCustomizedModuleDelegate();
}
