/*
 * A generic one-way conversion contract that turns a TFrom value into a TTo value.
 */
namespace FenleTra.T4RDock.Activation
{
    public interface IMapper<TFrom, TTo>
    {
        TTo Map(TFrom from);
    }
}
