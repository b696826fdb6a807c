/*
 * Animal kinds. Two of them carry German Description attributes.
 */
using System.ComponentModel;

namespace LanmeBex
{
	enum Animals
	{
		[Description("Katze")] Cat,
		[Description("Hund")] Dog,
		Bird,
	}
}
