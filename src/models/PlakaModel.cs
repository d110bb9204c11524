namespace KantarWinService.models
{
    /// <summary>
    /// Photo paths of one weighing: resim1/resim2 from the first camera, resim3/resim4 from the second.
    /// </summary>
    public class PlakaModel
    {
        public string resim1 { get; set; } = "";
        public string resim2 { get; set; } = "";
        public string resim3 { get; set; } = "";
        public string resim4 { get; set; } = "";
    }
}
