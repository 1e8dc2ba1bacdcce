namespace Welnovel.Periphery.Pal.UI
{
    /// <summary>
    /// Editor of the selected PAL method's parameters, opened by PalConfigEdit in its own window.
    /// </summary>
    public partial class LiquidInjectionMethodEdit
    {
        public LiquidInjectionMethodEdit()
        {
            InitializeComponent();
        }
    }
}
