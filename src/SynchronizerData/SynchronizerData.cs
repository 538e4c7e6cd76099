/*
 * Note lengths and beat kinds; BeatType values are single bits, so several can be combined in one
 * value.
 */
namespace SynchronizerData {

	public enum BeatValue {
		None = 0,
		SixteenthBeat,
		SixteenthDottedBeat,
		EighthBeat,
		EighthDottedBeat,
		QuarterBeat,
		QuarterDottedBeat,
		HalfBeat,
		HalfDottedBeat,
		WholeBeat,
		WholeDottedBeat,
		};

	public enum BeatType {
		None = 0,
		OffBeat = 1 << 0,
		OnBeat = 1 << 1,
		UpBeat = 1 << 2,
		DownBeat = 1 << 3};
}
