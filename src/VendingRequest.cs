// One shop's stock, as drawn by VendingProvider.
using System.Collections.Generic;

/// <summary>
/// A struct with exactly these two fields: VendingProvider fills both on an unassigned local.
/// r_type is one of the VendingProvider.VEN_* kinds.
/// </summary>
public struct VendingRequest
{
	public string r_type;
	public List<VendRequestItem> items;
}
