/*
 * A plain holder of five settable doubles: Width, Height, Left, TopCima and TopBaixo.
 */
namespace CalraNex
{
    public class Pessoa
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double TopCima { get; set; }
        public double TopBaixo { get; set; }
    }
}
