/*
 * Enum of three animals; two have German Description labels and Bird has none.
 */
using System.ComponentModel;

namespace LanmeBex {
  internal enum Animals {
    [Description("Katze")]
    Cat = 0,
    [Description("Hund")]
    Dog,
    Bird
  }
}
