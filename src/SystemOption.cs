using System.CodeDom;
using System.Drawing.Design;
using System.Windows.Forms;
using SCFBaseLib.Services;

namespace SmartClient
{   
}
