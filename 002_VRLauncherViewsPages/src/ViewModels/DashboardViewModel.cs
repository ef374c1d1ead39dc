/*
 * Empty; one instance is shared by the dashboard, logs and payments pages.
 */
namespace VRLauncher.ViewModels
{
    public class DashboardViewModel
    {
    }
}
