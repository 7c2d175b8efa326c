namespace ChartingPlugin.Interfaces
{
  using System.Collections.Generic;
  using System.Windows.Media;
  using ChartingPlugin.Settings;


  /// <summary>
  /// Interface for <see cref="Element"/> setting
  /// </summary>
  public interface IElementSettingsVM
  {
    /// <summary>
    /// Получить, установить имя элемента на основе текущих настроек. 
    /// </summary>
    string Name { get; set; }
    
    /// <summary>
    /// Получить, установить цвет основного графического объекта на основе текущих настроек.
    /// </summary>
    Color ColorElement { get; set; }
    
    /// <summary>
    /// Получить все возможные имена стилей.
    /// </summary>
    IEnumerable<string> StylesName { get; }

    /// <summary>
    /// Получить или установить стиль для основного графического объекта на основе текущих настроек.
    /// </summary>
    int SelectedStyle { get; set; }

    /// <summary>
    /// Получить имя выбранного/текущего стиля для основного графического объекта на основе текущих настроек.
    /// </summary>
    string SelectedStyleName { get; }

    /// <summary>
    /// Применить текущие настройки для данного <see cref="Element"/>.
    /// </summary>
    void Apply();

    /// <summary>
    /// Получить или установить значение размера для отображения на соответствующей дочерней форме.
    /// </summary>
    int SizeVal { get; set; }
  }
}
