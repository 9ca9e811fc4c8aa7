/*
 * Class with only an empty constructor; it holds no state.
 */
using System.Windows.Forms;

namespace SmartClient
{
    public class SystemSleepManagement
    {
        public SystemSleepManagement()
        {
        }
    }
}
