namespace GarriVel.CommandCenter.AutomaticUpdateService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void IsThereAnyUpdateCompletedEventHandler(object sender, IsThereAnyUpdateCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void IsThereAnyUpdatebyPlatformCompletedEventHandler(object sender, IsThereAnyUpdatebyPlatformCompletedEventArgs e);
}
