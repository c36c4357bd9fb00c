using System.Collections.Generic;

using UnityEngine;

namespace PetSystem
{
    /// <summary>
    /// Puts skins on the pet's renderers, one module a skin type, and poses the skeleton under
    /// Metaring after another helper's same-named bones.
    /// </summary>
    public class PetSkinHelper : MonoBehaviour
    {
        [SerializeField]
        private SkinModule[] _modules = new SkinModule[0];
        [SerializeField]
        private Transform _metaring;

        private struct BonePose
        {
            public Vector3 position;
            public Quaternion rotation;
        }

        private readonly Dictionary<Transform, BonePose> defaultPose = new Dictionary<Transform, BonePose>();
        private Skin[] plainSkins;

        public Transform Metaring
        {
            get { return _metaring; }
        }

        public void PutOn(IList<Skin> skins)
        {
            // The look each module had before any skin was put on comes back where no skin of its
            // type is in the list.
            plainSkins = plainSkins ?? System.Array.ConvertAll(_modules, module => new Skin { mesh = module.renderer.sharedMesh, materials = module.renderer.sharedMaterials });
            for (int i = 0; i < _modules.Length; i++)
            {
                _modules[i].renderer.sharedMesh = plainSkins[i].mesh;
                _modules[i].renderer.sharedMaterials = plainSkins[i].materials;
            }

            foreach (Skin skin in skins)
            {
                foreach (SkinModule module in _modules)
                {
                    if (module.type == skin.type)
                    {
                        module.renderer.sharedMesh = skin.mesh;
                        module.renderer.sharedMaterials = skin.materials;
                    }
                }
            }
        }

        public void PutOn(PetSkinHelper other)
        {
            foreach (SkinModule module in _modules)
            {
                foreach (SkinModule source in other._modules)
                {
                    if (module.type == source.type)
                    {
                        module.renderer.sharedMesh = source.renderer.sharedMesh;
                        module.renderer.sharedMaterials = source.renderer.sharedMaterials;
                    }
                }
            }
        }

        /// <summary>
        /// Metaring (level 0) and the bones below it down to depth take the local pose of the
        /// pose helper's bones of the same name; the pose they had first is kept for
        /// SetDefaultMetaring.
        /// </summary>
        public void SetMetaring(PetSkinHelper pose, int depth)
        {
            CopyPose(_metaring, pose._metaring, depth);
        }

        public void SetDefaultMetaring()
        {
            foreach (KeyValuePair<Transform, BonePose> bone in defaultPose)
            {
                bone.Key.localPosition = bone.Value.position;
                bone.Key.localRotation = bone.Value.rotation;
            }

            defaultPose.Clear();
        }

        private void CopyPose(Transform bone, Transform source, int depth)
        {
            if (!defaultPose.ContainsKey(bone))
            {
                defaultPose.Add(bone, new BonePose { position = bone.localPosition, rotation = bone.localRotation });
            }

            bone.localPosition = source.localPosition;
            bone.localRotation = source.localRotation;

            if (depth > 0)
            {
                for (int i = 0; i < bone.childCount; i++)
                {
                    Transform child = bone.GetChild(i);
                    Transform sourceChild = source.Find(child.name);
                    if (sourceChild != null)
                    {
                        CopyPose(child, sourceChild, depth - 1);
                    }
                }
            }
        }
    }
}
