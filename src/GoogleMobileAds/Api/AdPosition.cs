/*
 * Declares the two screen edges, top and bottom, where an ad can sit.
 */
namespace GoogleMobileAds.Api {
	public enum AdPosition {
		Top = 0,
		Bottom = 1,
	}
}
