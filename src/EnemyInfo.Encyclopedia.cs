/*
 * Builds the table of encyclopedia entries and decides which entries the player has unlocked.
 * GetEncyclopedia returns a new list of string arrays, each in the same layout: a title, a
 * category, an image asset path (empty when the entry has none), then one or more text pages. Some
 * pages contain backtick characters or begin with '>', '^' or '<'; nothing here reads those
 * characters. IsEncyclopediaUnlocked takes a title and checks it against conditions drawn from
 * wave records, achievements, kill totals and level completion flags. The two methods share no
 * state and are linked only by the title strings, so renaming an entry means changing the matching
 * title in the unlock checks too.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	partial class EnemyInfo
	{
		/// <summary>
		/// Each call builds a new list from string literals, so a caller can reorder or edit the
		/// list it gets without affecting later calls. Entries are appended in display-group order:
		/// all "Good Guys", then "Bad Guys", "Places", "Objects" and "Weather", with each category
		/// in one unbroken run.
		/// </summary>
		private static List<string[]> GetEncyclopedia()
		{
			// The list starts empty, and the order of the Add calls below becomes the index order
			// of the entries.
			var encyclopedia = new List<string[]>();
			
			// Layout of every entry: index 0 is the title that IsEncyclopediaUnlocked matches on,
			// 1 is the category, 2 is the image path, and every element from 3 onward is one page
			// of text. This entry has one page, so its array length is 4. The doubled backslashes
			// are C# escapes, so the path holds a single backslash, as in database\entanma.
			encyclopedia.Add(new string[] { "Entanma",
			                	"Good Guys",
			                	"database\\entanma",
			                	"For the entirety of recorded history, there has always been a small percentage of the population born with innate, mysterious powers that defy all scientific explanation. These people are most commonly referred to as \"entanma,\" a Zoincaillan phrase that means \"miracle worker.\""
			});
			// The image path here has no "database\\" folder prefix, unlike most entries. Each of
			// the four pages begins with '>' and uses backticks within the text, and the last page
			// packs several stat lines into one string.
			encyclopedia.Add(new string[] { "Boki Lamira",
							"Good Guys",
							"charselect1",
							">Meet the Kitty!`Our main heroine, Boki Lamira. Boki is a member of the Kitera race, a catlike species that feeds on rocks and minerals. Despite this, her family actually consists of several buglike Ploctites, who adopted her when she was an infant.",
							">Copycat`Boki also happens to be an entanma, but her only real abilities are double-jumping and copying other supernatural powers. She's always been jealous of other peoples' abilities, and thinks that her copy power is lame, but perhaps she has more potential than she realizes...",
							">Stats`Attack: 7/10`Defense: 7/10`Speed: 7/10`Intelligence: 7/10`Age: 15`Likes: Video games`Dislikes: People making fun of meowing"
			});
			// An empty image string marks an entry with no picture. The comma after the last page
			// is a legal trailing comma in a C# array initializer and adds no element, so this
			// array holds 3 header fields plus 4 pages, 7 in all.
			encyclopedia.Add(new string[] { "Copycat",
			                	"Good Guys",
			                	"",
			                	"A (Feline Alien) Girl's Desire`Even though Boki is an entanma, throughout her life her own innate abilities never seemed to develop very far. Frustrated by this, she started to increasingly covet the more impressive abilities that other people had. Ironically, this jealousy is what finally caused her powers to advance, as it led her to discover that she has quite the knack for mimicry.",
			                	"Mimic, Mix, and Match`Indeed, the \"copycat\" ability allows Boki to imitate ANY supernatural power she comes across, and even mix multiple copied powers to synthesize something entirely new. This gives Boki a unique advantage against large group of enemies - the more opponents Boki is facing, the more special moves she has at her disposal!",
			                	"Conservation of Kitty Power`Even when using the powers of others, the amount of raw energy that Boki has within herself still remains the same. Naturally, this means that when she copies the moves of a much stronger opponent than herself, Boki's versions of those same moves will be weaker. However, this also means that if Boki copies a weaker foe's moves, she is able to use them more effectively than the original wielder ever could have.",
			                	"Imitation is Awesome`Boki's ability to naturally copy others seems to have deeper implications than most people would realize. Savant is not most people, and thus has been thoroughly investigating the possibilities that this power can lead to. Already Boki has demonstated some very surprising results, such as overriding certain constructs by copying their AI patterns without even needing to consciously think about it.",
			});
			// Three pages, each with a heading before its first backtick. No unlock condition
			// matches this title, so the entry is always available.
			encyclopedia.Add(new string[] { "Kitera",
			                	"Good Guys",
			                	"database\\kiteracave",
			                	"Subterranean Cat People!`Boki's technically not just a cat, she's a Kitera! These feline creatures stand between 3 and 4 feet tall, and are native to the crystalline underground caverns of the desert planet Rhiotara.",
			                	"Not Just Catnip`Kitera mainly eat rocks and crystals, although they're capable of eating \"normal\" foods such as meat and mushrooms too. You can always tell a Kitera's favorite food by what mineral the plating is made of!",
			                	"Meow`Though partially colorblind, Kitera have excellent vision, are fantastic diggers, and can echolocate by meowing! Most males have mineral-plated claws for scraping away soil and gravel, while most females have a similar plating on their feet to let them shatter solid rocks."
			});
			// This entry follows the same four-page '>' layout as the Boki Lamira entry, including
			// a stats page, and also uses a charselect image with no folder prefix. The stat and
			// age figures are plain text and are never parsed as numbers.
			encyclopedia.Add(new string[] { "Savant",
							"Good Guys",
							"charselect2",
							">The Programmer!`Boki's brilliant, if quirky, uncle. Savant is one of Zoincailla's greatest geniuses, his astounding intellect rivaled by only two other individuals in the entire solar system. He is something of a polymath, dabbling in several arts and sciences, but his main field of expertise is programming.",
							">Insect Mastermind`Being an entanma, Savant has applied his logical and calculating mind to his abilities, allowing him to precisely manipulate the immediate area around him as though it were just another computer program. In terms of raw power he is only above average, but his abilities can apply to virtually any situation, making him almost impossible to face head-on.",
							">Motivations`Savant has long been an enemy of the Cybers, and has dealt several heavy blows to them from the shadows. Although his intentions are definitely good, his opposition to the Cybers is borderline obsessive, and at times his methods can be somewhat morally gray.",
							">Stats`Attack: 8.5/10`Defense: 6/10`Speed: 8/10`Intelligence: FF/10`Age: 31`Likes: Geometric patterns`Dislikes: Miscalculation "
			});
			// Two pages with a trailing comma. It has no image and no unlock condition.
			encyclopedia.Add(new string[] { "FOUNDATION",
							"Good Guys",
							"",
							"Magical Science`Savant's signature power. One of the most complicated magic spells in existence, FOUNDATION can basically be described as an entire computer operating system, except writen with arcane runes instead of ones and zeroes. Fueled by Savant's entanma powers, FOUNDATION can analyze, deconstruct, and modify virtually anything it is commanded to. It can also perform many tasks at once, attacking and defending automatically, while allowing Savant to safely plan his next move the entire time!",
							"Balance of Power`While inside Flux, Savant intentionally lowers his own power level drastically by disabling most automatic features of FOUNDATION. Since he is making this special edition of Flux to train Boki, he tests the program while giving himself similar abilities and power to Boki's.",
			});
			// This is the last "Good Guys" entry, so it closes that category's run of consecutive
			// entries.
			encyclopedia.Add(new string[] { "Ploctite",
							"Good Guys",
							"database\\ploctitelab",
							"Logic Bugs`Though they are small and generally lack in physical prowess, the Ploctites have highly sophisticated minds, and especially excel in fields such as engineering and mathematics.",
							"A Myriad of Insects`Originating on the planet Aisnoda, they have since become one of the most successful species in the solar system, with a high population across all the various planets. Most Ploctites possess six limbs and some sort of wings, but different kinds can have vastly different attributes.",
			});
			// This is the first "Bad Guys" entry. The category text has to be spelled the same way
			// for every entry in the group for them to be recognised as one category.
			encyclopedia.Add(new string[] { "The Cybers",
			                	"Bad Guys",
			                	"database\\cybers",
			                	"Metallic Invaders`The \"big guys\" to whom the entire legion of Constructs ultimately answers. The Cybers are entanma that have been captured, transformed, and brainwashed, becoming living weapons.",
			                	"Unknown Plan`Oddly, the Cybers' only semblance of a goal or purpose seems to be the collection of more entanma, and they have been doing so across several worlds since time immemorable. Who or what has been behind all of this is unknown at this time, but many people are certain that someone must be pulling the strings."
			});
			// A single page with no backtick in it, unlike most multi-page entries.
			encyclopedia.Add(new string[] { "Construct",
			                	"Bad Guys",
			                	"",
			                	"The term \"Construct\" refers to any of the numerous artificially manufactured mechanical life forms that serve the Cybers. Constructs may look like machines, but they actually do not follow conventional physical laws; they are both powered and animated via supernatural means, making them far more effective than any normal robots could be. However, this is also the very reason why it is possible for Boki to copy their powers!",
			});
			// Unlocked only after at least one kill of any enemy flagged as a boss. The second
			// page begins with '^', as does the only page of the Delta-Construct entry.
			encyclopedia.Add(new string[] { "Hypersynthesis",
			                	"Bad Guys",
			                	"database\\hypersynthesis",
			                	"Making Bigger Robots`When necessary, Constructs can be combined with one another to form more deadly contraptions. In most cases, this is accomplished using a specialized Construct such as a Hixant, which contains several preset recipes for any combination of Construct.",
			                	"^Law of Conservation of Robots`Because magic is involved, the result is often much greater than the sum of its parts. Although there are some \"special\" Constructs that can be made exclusively through this process, virtually any \"regular\" Construct can also be made by combining multiple lesser ones. For example, combining a few Drone Exchikkes might actually yield a Shadow Exchikke.",
			});
			// Unlocked once either wave record passes 5. The text is a single page that starts
			// with '^'.
			encyclopedia.Add(new string[] { "Delta-Construct",
			                	"Bad Guys",
			                	"",
			                	"^A Delta-Construct is a phantasmal enemy surrounded by an aura of binary code. Though they are powerful indeed, they don't actually exist outside of the simulation! Savant simply created these toughened-up versions of regular enemies as a means of testing Boki's power further! After all, the Cybers are constantly creating bigger and better baddies anyway, so you'd might as well prepare for the worst.",
			});
			// Unlocked at 1000 combined kills across both weapon grids, which is twice the
			// Ithirandh threshold, so Ithirandh always opens first.
			encyclopedia.Add(new string[] { "Providence",
			                	"Bad Guys",
			                	"database\\providence",
			                	"Tactical Edge`Although the Cybers have always been a threat to the multiverse for millennia, they have suddenly become far more coordinated than ever before within the last 30 years or so. This is in part due to the evidently recent development of the Providence System.",
			                	"Evil Spy Computers!`The Providence System is a vast wireless network that somehow connects across dimensional boundaries with ease. Providence can instantly transmit attack plans, enemy data, and other vital information between the Cybers' myriad of troops, all of whom can connect to it.",
			                	"Unseen Operator`The one responsible for creating the Providence System seems to have a mind that rivals that of Savant. The two of them are in a constant, indirect battle with each other, with Savant always trying to hack into the system and collect more data about the Cybers, while Providence's programmer repeatedly strengthens the system's security and looks for a way to uncover Savant's identity. Much of the data used in the creation of Flux was obtained via these partially-successful hacking attempts.",
			});
			// Unlocked only through the "aekros" achievement.
			encyclopedia.Add(new string[] { "Aekros",
			                	"Bad Guys",
			                	"database\\aekros",
			                	"Forgotten Relics`Long ago, there was an ancient civilization where magic and technology were the same. They had their own magic-infused machines, not unlike the Constructs that the Cybers use. These machines were powered by an unknown method that is forgotten today.",
			                	"Eternal Vessel`In the ruins of this civilization, some ancient relics can still be found. The Cybers discovered Aekros and reprogrammed it to serve them. Their attempts at mass-producing copies have led to hollow imitations such as Exgal, but Aekros itself remains a one-of-a-kind secret weapon in their repertoire.",
			});
			// This is the first "Places" entry. The blank line before the closing brace sits
			// inside the initializer and has no effect on the array.
			encyclopedia.Add(new string[] { "Zoincailla",
							"Places",
							"database\\zoincailla",
							"A World of Demigods and Robots`A solar system containing two suns, eight planets, eighteen moons, and countless sentient species of every shape and size conceivable. The people of Zoincailla possess highly advanced technology, and are for the most part united under one interplanetary government.",
							"Under Attack`Although the various peoples of Zoincailla have reached a point of relative peace amongst each other, Zoincailla as a whole is under the constant looming threat of The Cybers, an evil that has plagued the multiverse since ancient times... "
			
			});
			// A single page with an image and no unlock condition.
			encyclopedia.Add(new string[] { "Aisnoda",
							"Places",
							"database\\aisnoda",
							"The planet Boki and Savant both call home. With turquoise skies and nearly constant winds, Aisnoda is known for being the most active and densely-populated planet. Sprawling cities exist on every continent, and some artificial structures even occupy the sky itself. Although Boki's species is not native to this planet, she was born and raised here."
			});
			// Three pages and no image. It is always unlocked.
			encyclopedia.Add(new string[] { "Flux",
			                	"Places",
			                	"",
			                	"Simulated Battlefield`A virtual reality program developed by Savant, originally made under commission by the military to help prepare soldiers to face the Cybers. Savant has made a specially-altered version of this program just for Boki to help develop her abilities, as well as preparing her for a potential Cyber attack.",
			                	"Fine-Tuning`Savant tests this special copy of the program regularly, specifically limiting his formidable powers to more equal Boki's level. This way, he has a good idea of how difficult to make the game for when Boki plays it.",
			                	"Re-Construction`Most of the enemies seen inside Flux are exact copies of how they will behave outside of it. Savant can literally copy the enemy's Ithirandh \"programming\" and directly translate it into code able to be run by Flux. This method only works on Constructs, though - Cybers cannot be properly simulated because they have actual souls, unlike Constructs."
			});
			// Unlocked by the "tutorial" achievement, which is the same condition as Love Bunny,
			// so the two entries appear together.
			encyclopedia.Add(new string[] { "Boki's Room",
			                	"Places",
			                	"database\\bokiroom",
			                	"The Cat's Den`You can tell a lot about Boki just by looking around! Her collection of superhero posters (both real and fictional) can't be beat, and a lot of her free time is spent \"studying\" the powers of video game heroes.",
			                	"Karate Kitty`Boki also trains in \"Kwondai\" martial arts, which focuses on skillful kicking and defending. She recently got a red belt, only one step away from a black belt! Kwondai training makes no use of entanma powers, but outside of that, she usually uses a bit of magic alongside her kicks - after watching so much anime, Boki learned that punches can reflect bullets and that a spinning staff can counter any projectile. That's why the \"Kitty Kick\" can do that too, even if Boki doesn't even consciously realize it!"
			});
			// The image path points to database\savantroom even though the title differs. This
			// entry shares the "tutorialsavant" achievement with Neurocomputer.
			encyclopedia.Add(new string[] { "Ministry of Time",
			                	"Places",
			                	"database\\savantroom",
			                	"Mindboggling Facility`A government agency located within a massive space colony situated atop a dimensional rift. In short, it is responsible for keeping Zoincailla 'on time.'",
			                	"Time and Space`Through a combination of magic and high technology, a constant, universal time system is broadcast all across Zoincailla simultaneously in spite of the vast distance that exists between the planets; thus any clocks linked to the Ministry's servers will display the same exact, correct time no matter where they are located.",
			                	"Inter-World-Wide-Web`This method of instantly transmitting information is also what makes the interplanetary internet both possible and practical to use. Savant has a job helping maintain and troubleshoot some of the Ministry's systems, although his work there is far from his only occupation."
			});
			// This is the first "Objects" entry. It is unlocked at 500 combined kills from Boki's
			// and Savant's weapon grids.
			encyclopedia.Add(new string[] { "Ithirandh",
			                	"Objects",
			                	"database\\exchikkeblowingup",
			                	"Baffling Liquid`A mystical metal that usually takes the form of a silvery liquid, much like mercury. Ithirandh has a number of interesting properties, but is most useful for its ability to be enchanted.",
			                	"Blood of the Constructs`Spells cast into fresh Ithirandh get encoded into it at the molecular level, and remain there forever. Constructs' bodies flow with Ithirandh like blood, all of their AI and special attacks infused within.",
			});
			// Unlocked by beating the level tagged "*superrobots" with either character.
			encyclopedia.Add(new string[] { "Ithirandh Crystal",
			                	"Objects",
			                	"",
			                	"Ithirandh is usually liquid, but under the right conditions it can crystallize. Some Constructs' designs take advantage of this, and sport a crystalline \"central core\" instead of flowing veins. When in use, these crystals have a tendency to glow either red or green instead of their usual silver color.",
			});
			// Unlocked only through the "exgal" achievement.
			encyclopedia.Add(new string[] { "Vestige of the Lost",
			                	"Objects",
			                	"database\\terminus",
			                	"That which cannot be spoken`There exists a spell that is so horrifying and so difficult to control, that the mere act of thinking about it could drive one mad. Even the Cybers have to be careful when using it, only allowing a select few Constructs to invoke a single verse of the spell at a time.",
			                	"Echoes from beyond`An old legend says that a group of fallen gods were sealed into the dark world of Nocturne for their misdeeds. This spell supposedly taps into the power of these tortured beings, allowing them to unleash their wrath upon the world, if only for a brief moment. Whether or not this explanation is true is unknown, but that doesn't really matter."
			});
			// Gated by the same "tutorialsavant" achievement as Ministry of Time, although that
			// check appears in its own branch.
			encyclopedia.Add(new string[] { "Neurocomputer",
			                	"Objects",
			                	"database\\neurocomputer",
			                	"Brain in a Jar`In Zoincailla, biotechnology is highly advanced, and plays a key role in many modern inventions. One such example is the neurocomputer - a common sight in both laboratories and homes alike. Though much of the device is made from more conventional hardware, a bundle of artificially-created nerve cells act in place of a central processing unit in these computers.",
			                	"Fancy Rig`Savant's neurocomputer is on the cutting edge of current technology, provided to him by the government agency that he works for. Savant uses it for all of his ordinary programming jobs, including the creation of Flux. Although Savant's own \"FOUNDATION\" ability behaves much like a computer program and he likes using the same style of graphics for both, it is important to note that FOUNDATION has no actual ties to this computer or any other technological device."
			});
			// Every page here begins with "<` `", a different opening pattern from the other
			// entries. It is unlocked by the "arikan" achievement.
			encyclopedia.Add(new string[] { "Astral",
			                	"Objects",
			                	"database\\astral",
			                	"<` ` A lost civilization exists on the planet Syndomera, containing remnants of unfathomable technology from ages past. The Cybers discovered this relic - a magical sword that could reconfigure itself at the user's whim - and began replicating it.",
			                	"<` ` The Cybers then used Astral in an attempt to invade the Eternal Green Empire of Dinhett, but the plan ultimately failed. Nonetheless, copies are still produced by the Cybers today, and are definitely dangerous, especially in the right hands.",
			                	"<` ` This weapon can be formed into any shape the user desires, but is most commonly a sword. All the different Arikan types all use the same artifact, just shaped into different forms."
			});
			// Four pages, unlocked by the "basicweapons" achievement.
			encyclopedia.Add(new string[] { "Orguis",
			                	"Objects",
			                	"",
			                	"A Certain Magical Language`On their own, entanmas' powers are fueled by pure emotion and willpower, which usually means that one's abilities can fluctuate wildly depending on their mental state. However, a magical language known as \"Orguis\" can be used to exactly pinpoint the intended effect of one's ability, allowing for greater precision and control. Likewise, any supernatural event can be analyzed and documented using Orguis.",
			                	"Savant's Calculation`Savant is a master of this art. His greatest work, FOUNDATION, stands as the single most complex spell ever written in the language. By using Orguis effectively, pretty much anything Savant can envision and calculate will become reality, as long as there is enough energy available to perform the task.",
			                	"Boki's Intuition`Boki uses Orguis too, without even realizing it. Her \"Copycat\" ability mentally converts any supernatural power into Orguis, giving her an exact copy of it in her head. Because this power works entirely subconsciously, though, she never actually memorizes any of the moves.",
			                	"Enchanted Machines`Finally, Orguis is also the reason that Constructs can function; all of their abilities and AI are programmed entirely through this language. It is for this reason that Constructs are less like actual robots, and more like magical artifacts."
			});
			// A single page with an image. It is gated together with Boki's Room.
			encyclopedia.Add(new string[] { "Love Bunny",
			                	"Objects",
			                	"database\\bunny",
			                	"A popular mascot line in Zoincailla, with several toys and other merchandise based off of them. Everyone wants to collect all seven colors of bunny!"
			});
			// This is the first "Weather" entry. Rain, Thunder, Sunny and Wind have no unlock
			// condition, so only the later weather entries depend on wave records.
			encyclopedia.Add(new string[] { "Rain",
			                	"Weather",
			                	"",
			                	"When it's raining, all lightning-based weapons get a power boost, all water-based weapons shoot multiple, and most explosions become smaller. Certain enemies also react to water, such as Disaros and Desoucks short-circuiting, and Hoagalls getting flooded with water. These are all the same effects as being fully underwater - aside from swimming, of course!",
			});
			// No image and no unlock condition.
			encyclopedia.Add(new string[] { "Thunder",
			                	"Weather",
			                	"",
			                	"Lightning strikes can damage both you and enemies, so it generally helps you just as much as it hurts you. When you see where it will strike, quickly dodge out of the way! Thunderstorms never happen outside of rain, except in rare circumstances.",
			});
			// The single page has a double backtick in the middle of its text rather than a
			// heading split. The text is stored exactly as written.
			encyclopedia.Add(new string[] { "Sunny",
			                	"Weather",
			                	"",
			                	"Sunny weather performs a very important function - it makes all the explosions bigger! It causes water-based shots to evaporate, though. Most plant enemies get a boost, so be careful around them. `` When it's sunny and raining at the same time, only the positive effects of each one occur - explosions get bigger, plants get stronger, water attacks double, and lightning becomes more powerful."
			});
			// This is the last weather entry with no condition.
			encyclopedia.Add(new string[] { "Wind",
			                	"Weather",
			                	"",
			                	"These turbulent winds always seem to be at your back, no matter which direction you're running in. Of course, this powers up wind-based attacks too. Aisnoda is known for its windy weather, but that means Boki isn't even bothered by crazy winds like this!"
			});
			// Needs a wave record above 40 in either mode.
			encyclopedia.Add(new string[] { "Sandstorm",
			                	"Weather",
			                	"",
			                	"During a sandstorm, everything has increased force. Nothing does additional damage, but everyone goes flying across the level with even the slightest touch. Try knocking enemies into a stage hazard! You can accidentally fling an enemy into yourself and take damage, but that can happen in reverse too."
			});
			// Needs a wave record above 30 in either mode, which is a lower bar than Sandstorm
			// even though Cyclones comes after it in the list.
			encyclopedia.Add(new string[] { "Cyclones",
			                	"Weather",
			                	"",
			                	"Cyclones form at random areas, tossing you and enemies around. They follow a predictable path, but the direction you get flung is far from predictable, and new ones can form at any time. This is generally a hindrance, but you can use it to your advantage - learn how to control your trajectory, and you can bash yourself into enemies to do huge damage! Ka-pow!"
			});
			// Shares the above-80 wave condition with Manashift.
			encyclopedia.Add(new string[] { "Timeshift",
			                	"Weather",
			                	"",
			                	"There are places in Zoincailla where reality has become twisted, leading to a variety of strange phenomena such as dimensional warps and incongruencies in the flow of time. If you truly want to be ready for battle in Zoincailla, you must also be prepared for this! The \"Timeshift\" phenomenon is rare, but trying to fight where time is no longer constant can be very difficult. However, it may be useful if you need to go to work in 4 hours, yet want to get a full 8 hours of sleep."
			});
			// This is the final entry in the list, so it is the last index in the returned list.
			encyclopedia.Add(new string[] { "Manashift",
			                	"Weather",
			                	"",
			                	"Another type of distortion zone, the \"Manashift\" area warps and bends any supernatural powers within it. While an affected entanma can still vaguely attack in the direction they want, they have no control over what attack comes out! These zones are often used by entanma to discover abilities they didn't know they had - if something happens inside a Manashift, then it means they are capable of using it, even if they aren't consciously aware of how yet."
			});
			
			// Returns all 33 entries. Seventeen of them have conditions in IsEncyclopediaUnlocked,
			// and the other 16 are always unlocked.
			return encyclopedia;
		}
		
		/// <summary>
		/// The title is tested against a series of ifs, and the first branch that matches returns.
		/// C# string == compares exactly and is case-sensitive, so a title that differs by even one
		/// character matches no branch and falls through to the final true. Passing null also
		/// matches nothing and returns true.
		/// </summary>
		private static bool IsEncyclopediaUnlocked(string name)
		{
			// Each wave-record branch checks normal mode and random mode separately, so the best
			// result in either mode is enough.
			if (name == "Delta-Construct")
			{
				// The comparison is strictly greater than, so the lowest qualifying record is wave
				// 6. For example, normal 5 with random 6 returns true, while 5 and 5 returns
				// false.
				return (Scoring.highestwavenormal > 5 || Scoring.highestwaverandom > 5);
			}
			
			// Sums kills over every enemy record whose isBoss flag is set. Kills of non-boss
			// enemies are never counted.
			if (name == "Hypersynthesis")
			{
				// The running total starts at zero, so if the table contains no boss records the
				// result is false.
				int kills = 0;
				// The loop scans every element of dataenemies, and the result depends only on the
				// boss total.
				for (int i = 0; i < dataenemies.Length; i++)
					if (dataenemies[i].isBoss)
						kills += dataenemies[i].kills;
				
				// True as soon as the boss kill total is positive. For example, a single kill of
				// one boss gives a total of 1 and unlocks the entry.
				return (kills > 0);
			}
			
			// The two per-character kill totals are added together, so progress with either
			// character counts toward this threshold.
			if (name == "Ithirandh")
			{
				// The threshold is inclusive. For example, 300 kills with Boki plus 200 with
				// Savant makes exactly 500 and unlocks the entry.
				return (Main.weapongridboki.totalkills + Main.weapongridsavant.totalkills >= 500);
			}
			
			// Looks up the position of the "*superrobots" level in Boki's level list, then reads
			// the completion flags at that same index.
			if (name == "Ithirandh Crystal")
			{
				// Starts the search at index 0.
				int quantity = 0;
				// Only Boki's level list is searched, and the index found there is also used for
				// both completion arrays, so those arrays have to line up position by position
				// with this list.
				string[] quantify = Main.levelsboki;
				// The loop stops at the tag or at the last index, whichever comes first. For
				// example, with 10 levels and no tag, quantity ends at 9, the last level, and
				// never reaches 10.
				while (quantity < quantify.Length-1 && quantify[quantity] != "*superrobots")
					quantity++;
				
				// Either character's completion of that level is enough, so beating it with Boki
				// or with Savant unlocks the entry.
				return (Main.levelsbeatenb[quantity] || Main.levelsbeatens[quantity]);
			}
			
			// Both titles depend on the same "tutorial" achievement, so they unlock at the same
			// moment.
			if (name == "Boki's Room" || name == "Love Bunny")
			{
				// The result is whatever the achievement lookup returns for that key.
				return Achievements.HasAchievement("tutorial");
			}
			// This entry depends on Savant's tutorial achievement, not Boki's.
			if (name == "Ministry of Time")
			{
				// Uses the same key as the Neurocomputer branch below.
				return Achievements.HasAchievement("tutorialsavant");
			}
			// Kept as a separate branch even though its condition is the same as Ministry of Time.
			if (name == "Neurocomputer")
			{
				// The achievement key is identical to the one above.
				return Achievements.HasAchievement("tutorialsavant");
			}
			// Unlocked by the "arikan" achievement.
			if (name == "Astral")
			{
				// Returns the achievement result directly.
				return Achievements.HasAchievement("arikan");
			}
			// Unlocked by the "basicweapons" achievement.
			if (name == "Orguis")
			{
				// Returns the achievement result directly.
				return Achievements.HasAchievement("basicweapons");
			}
			// This is a higher combined kill threshold than Ithirandh, and it is also inclusive.
			if (name == "Providence")
			{
				// Sums both weapon grids, so a total of 1000 or more from either character or both
				// returns true.
				return (Main.weapongridboki.totalkills + Main.weapongridsavant.totalkills >= 1000);
			}
			// Unlocked by the "exgal" achievement.
			if (name == "Vestige of the Lost")
			{
				// Returns the achievement result directly.
				return Achievements.HasAchievement("exgal");
			}
			
			// This is the highest single-entry wave gate among the weather entries apart from the
			// shift zones.
			if (name == "Sandstorm")
			{
				// Wave 41 or later in either mode unlocks it.
				return (Scoring.highestwavenormal > 40 || Scoring.highestwaverandom > 40);
			}
			// A lower gate than Sandstorm, so Cyclones always unlocks first.
			if (name == "Cyclones")
			{
				// Wave 31 or later in either mode unlocks it.
				return (Scoring.highestwavenormal > 30 || Scoring.highestwaverandom > 30);
			}
			// Both distortion entries share one threshold, so they always unlock together.
			if (name == "Timeshift" || name == "Manashift")
			{
				// Wave 81 or later in either mode unlocks them.
				return (Scoring.highestwavenormal > 80 || Scoring.highestwaverandom > 80);
			}
			// This is the last specific rule before the default.
			if (name == "Aekros")
			{
				// Returns the achievement result directly.
				return Achievements.HasAchievement("aekros");
		 	}
			
			// Any title that no branch matched is treated as unlocked. That covers the 16 entries
			// with no condition, and it also covers any unknown or misspelled title.
			return true;
		}
	}
}
