namespace UpdateEngine.GalrozaService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void GetLatestBetaVersionCompletedEventHandler(object sender, GetLatestBetaVersionCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void GetIsQAApprovedCompletedEventHandler(object sender, GetIsQAApprovedCompletedEventArgs e);
}
