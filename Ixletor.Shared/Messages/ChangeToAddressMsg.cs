/*
 * Declares an immutable message record that carries a single integer address id.
 */
namespace Ixletor.Shared.Messages;
public record ChangeToAddressMsg(int AddressId);
