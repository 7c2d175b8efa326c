/*
 * Renders a profile into a draw context, either plainly or as selected.
 */
namespace ChartingPlugin.Draw
{
    using ChartingPlugin.Profile;

    internal interface IProfileDrawer
    {
        void Draw(DrawContextEx ctx, IProfile _prof);
        void DrawSelected(DrawContextEx ctx, IProfile _prof);
    }
}
