/*
 * Lists three request kinds that other code can select among.
 */
namespace ChartingPlugin
{
  public enum RequestClass
  {
    Last,
    SingleFromTo,
    MultipleFromTo,
  }
}
