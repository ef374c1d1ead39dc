/*
 * Empty; the data page gets its own instance.
 */
namespace VRLauncher.ViewModels
{
    public class DataViewModel
    {
    }
}
