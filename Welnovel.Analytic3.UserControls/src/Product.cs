using System.Windows.Media;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Файл программы в списке окна «О программе»: имя, версия и цвет (красный - подпись файла
    /// не подтверждена)
    /// </summary>
    public class Product
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public Brush Brush { get; set; }
    }
}
