namespace Toolbars
{
    /// <summary>
    /// Holds the one STControllerMx of the toolbar. Instance is null until Initialize.initializeMx
    /// creates it.
    /// </summary>
    public static class STController
    {
        public static STControllerMx Instance { get; internal set; }
    }

    public static class Initialize
    {
        /// <summary>
        /// Creates the controller the first time; later calls keep it.
        /// </summary>
        public static void initializeMx()
        {
            if (STController.Instance == null)
            {
                UtilCS.Logger.log("Initialize.initializeMx(): creating the controller");
                STController.Instance = new STControllerMx();
            }
        }
    }
}
