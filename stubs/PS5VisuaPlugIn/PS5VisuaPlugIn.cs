// Stand-in for an outside check of unknown purpose (PS5VisuaPlugIn); like any licence-style check, it refuses.
namespace PS5VisuaPlugIn {
	public static class PS5VisuaPlugIn {
		public static bool isC4Mod() { return false; }
	}
}
