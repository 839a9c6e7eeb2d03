/*
 * Namespaces of the Midelio framework that files still import (SPlayfab: Midelio.UI;
 * TimeGameController, TimeSurvivalGameController: Midelio.character) but from which no type is
 * left in the game's code. Declaring them keeps those using directives valid.
 */
namespace Midelio.UI
{
}

namespace Midelio.character
{
}
