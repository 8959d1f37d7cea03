/*
 * Holds one accepted-response and flow-control CAN address pair, with its id size, for a pass-thru
 * connection; the values are fixed once constructed. It converts both ways with the Iso15765
 * filter of the same name: the second constructor copies that type's three values, and
 * ToAdvancedConfigurationEquivalent builds a new one from them.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using CanAcceptedFilter =
	Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter;

namespace Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

public class AcceptedMessagesFilter
{
	private readonly CanIdSize idSize;
	private readonly int acceptedResponseAddress;
	private readonly int flowControlAddress;

	public AcceptedMessagesFilter(
		int acceptedResponseAddress, int flowControlAddress, CanIdSize idSize)
	{
		this.idSize = idSize;
		this.acceptedResponseAddress = acceptedResponseAddress;
		this.flowControlAddress = flowControlAddress;
	}

	public AcceptedMessagesFilter(
		CanAcceptedFilter filter) : this(filter.AcceptedResponseAddress,
		filter.FlowControlAddress, filter.IdSize) { }

	public CanIdSize IdSize => idSize;

	public int AcceptedResponseAddress => acceptedResponseAddress;

	public int FlowControlAddress => flowControlAddress;

	public CanAcceptedFilter ToAdvancedConfigurationEquivalent() => new(
		AcceptedResponseAddress, FlowControlAddress, IdSize);
}
