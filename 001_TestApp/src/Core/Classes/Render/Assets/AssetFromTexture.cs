/*
 * Adds its render object straight to the shared game instance, ignoring the overlay passed to
 * AddToStage, and takes it out again on Remove.
 */
using Core.Classes.Game.Overlays;

namespace Core.Classes.Render.Assets
{
    internal class AssetFromTexture : Asset
    {
        TextureInstance texture_instance;

        AtlasTexture atlas_texture;

        public override void AddToStage(Overlay overlay)
        {
            Platform.GameBase.Instance.addItem(render_object);
        }

        public override void Remove()
        {
            Platform.GameBase.Instance.RemoveItem(render_object);
        }
    }
}
