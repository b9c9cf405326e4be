// Written in place of the class the engine's iOS build generates: the app's bundle identifier and
// version, as the code names them (the store id in BadVersionDisplayer, CatapultConstants.VERSION).
public static class CurrentiOSBundleVersion
{
	public static readonly string IPhoneBundleIdentifier = "com.obvovan.MicroGolfMulti";
	public static readonly string Version = "2.1.0";
}
