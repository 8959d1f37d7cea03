/*
 * ELM327 request that also yields a typed result. The out keyword makes T covariant, so an
 * IElmOutputRequest<string> can be used as an IElmOutputRequest<object>.
 */
namespace Velbebex.Automotive.OBD.ELM327;

public interface IElmOutputRequest<out T> : IElmRequest
{
    T Result { get; }
}
