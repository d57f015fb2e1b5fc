/*
 * Internal holder for one module name string; the class is not public.
 */
namespace BillApp.Models
{
    class ModuleName
    {
        public string ModuleNames { get; set; }
    }
}
