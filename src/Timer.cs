/*
 * Keeps a duration as a mixed-radix count of frames, seconds, minutes, hours, days and weeks, at
 * 60 frames per second. The constructors, Tick and Add carry overflow upward, and the formatting
 * and comparison methods read the digits back.
 */
namespace kitty {
	public class Timer {
		private static string[] symbols1 = new string[] { "f", "s", "m", "h", "d", "w" };
		/// <summary>
		/// Each entry is how many of that unit make one of the next. The 0 for weeks leaves weeks
		/// unbounded and stops carrying there.
		/// </summary>
		private static int[] conversion = new int[] { 60, 60, 60, 24, 7, 0 };

		private int[] time = new int[6];

		public bool stop = false;

		public Timer() {
			//empty timer
		}
		public Timer(int[] array) {
			// Stores the caller's array itself, so later changes made through either side are
			// shared.
			time = array;
		}
		public Timer(int seconds, int minutes) {
			// Converts everything to frames, then peels off the digits: seconds 90 and minutes 1
			// give 9000 frames, which become 0f, 30s, 2m.
			int remaining = seconds * 60 + minutes * 60 * 60;
			int i = 0;
			while (remaining > 0) {
				time[i] = remaining % conversion[i];
				remaining /= conversion[i];
				i++;
			}
		}
		public Timer(int frames, int seconds, int minutes) {
			int remaining = frames + seconds * 60 + minutes * 60 * 60;
			int i = 0;
			while (remaining > 0) {
				time[i] = remaining % conversion[i];
				remaining /= conversion[i];
				i++;
			}
		}
		public void Tick() {
			Tick(1);
		}
		public void Tick(int numframes) {
			// While stop is set, ticks are ignored and the time stays frozen.
			if (stop)
				return;
			time[0] += numframes;
			int i = 0;
			// Carrying climbs only while the current unit has overflowed, so it ends at the first
			// unit still in range.
			while (time[i] >= conversion[i] && conversion[i] > 0) {
				time[i] -= conversion[i];
				i++;
				time[i]++;
			}
		}
		public void Add(Timer timer) {
			for (int i = 0; i < time.Length; i++) {
				time[i] += timer.time[i];
			}
			for (int i = 0; i < 5; i++) {
				while (time[i] >= conversion[i]) {
					time[i] -= conversion[i];
					time[i + 1]++;
				}
			}
		}
		public int[] ToArray() {
			return time;
		}
		public int Get(int index) {
			return time[index];
		}
		/// <summary>
		/// Sums the digits from index upward, in units of that digit. AllRemaining(3) is hours +
		/// days*24 + weeks*168, the total hours.
		/// </summary>
		public long AllRemaining(int index) {
			int conv = 1;
			long total = 0;
			for (int i = index; i < 6; i++) {
				total += time[i] * conv;
				conv *= conversion[i];
			}
			return total;
		}
		/// <summary>
		/// Declared with new rather than override, so only a call through a Timer-typed reference
		/// reaches it.
		/// </summary>
		public new string ToString() {
			return ToString(conversion.Length);
		}
		public new string ToString(int maxdepth) {
			// depth becomes the highest nonzero unit from seconds up, with seconds as the minimum.
			// Frames are never printed.
			int depth = 1;
			int i = 1;
			for (int j = 0; j < 5; j++) {
				if (time[i] > 0) {
					depth = i;
				}
				i++;
			}
			string str = "";
			i = 1;
			for (int j = 0; j < 5; j++) {
				if (depth >= i) {
					if (i > 1)
						str = ", " + str;
					str = time[i].ToString() + symbols1[i] + str;
					i++;
				}
			}
			// Cuts before the maxdepth-th comma, keeping that many of the largest units: "1h, 2m,
			// 3s" with maxdepth 2 gives "1h, 2m".
			int commacount = 0;
			for (int j = 0; j < str.Length; j++) {
				if (str[j] == ',') {
					commacount++;
					if (commacount >= maxdepth) {
						return str.Substring(0, j);
					}
				}
			}
			return str;
		}

		public string NumericTime() {
			// Frames become hundredths of a second, truncated, so 30 frames give ".50".
			int unitvalue = (int)(time[0] * 100f / 60f);
			string numericstring = unitvalue.ToString();
			if (unitvalue < 10)
				numericstring = "0" + numericstring;
			numericstring = '.' + numericstring;

			unitvalue = time[1];
			numericstring = unitvalue.ToString() + numericstring;
			if (unitvalue < 10)
				numericstring = "0" + numericstring;
			numericstring = ':' + numericstring;

			unitvalue = time[2];
			numericstring = unitvalue.ToString() + numericstring;

			// Days and weeks fold into the hour figure. Minutes are zero-padded only when that
			// figure is present, so 1h 5m 7s 30f prints "1:05:07.50" and 5m 7s prints "5:07.50".
			long oversize = AllRemaining(3);
			if (oversize > 0) {
				if (unitvalue < 10)
					numericstring = "0" + numericstring;
				numericstring = ':' + numericstring;
				numericstring = oversize.ToString() + numericstring;
			}
			return numericstring;
		}
		public string NumericTimeInt() {
			string str = NumericTime();
			// Drops the "." and the two hundredths digits.
			return str.Remove(str.Length - 3, 3);
		}
		public bool LessThan(Timer other, bool allowequal = true) {
			// Compares from weeks down to frames, so the first unit that differs decides. Timers
			// that are fully equal return allowequal.
			for (int i = 5; i >= 0; i--) {
				if (time[i] < other.time[i])
					return true;
				if (time[i] > other.time[i])
					return false;
			}
			return allowequal;
		}
	}
}
