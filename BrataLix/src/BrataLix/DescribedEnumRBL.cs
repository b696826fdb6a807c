using Eto.Drawing;
using Eto.Forms;
using LanmeBex; //EnumDescription

namespace BrataLix
{
}
