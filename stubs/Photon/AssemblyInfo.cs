// Stand-in of Photon PUN (see README.md): its types are engine-side, so Instantiate copies all their fields.
[assembly: UnityEngine.Host.EngineAssembly]
