/*
 * Static helpers over the profile tree: they look up commands in a command list or in the seed
 * lists, copy seed commands, mark nodes for saving along the parent chain, and bind a command Guid
 * to a button's bands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalvazo.DeviceSeeds;
using Zalvazo.CustomArgs;
using Zalvazo.Interfaces;
using BraveRia;
using BraveRia.Schema.SD;

namespace Eclipse_Litetouch_Keyboard {
	class Helpers {
		public static bool IsSeedCommand( CommandAction command ) {
			if ( command == null )
				return false;

			return IsSeedCommand( command.Guid );
		}

		public static bool IsSeedCommand( Guid command ) {
			bool found = false;
			CommandAction seedCommand = null;

			// Guid.Empty never counts as a seed command. The break leaves only the inner loop, but
			// once found is true it stays true.
			if ( System.Guid.Empty != command ) {
				foreach ( Seed s in Seeds.Instance ) {
					if ( s.CommandList == null )
						continue;
					foreach ( Base node in s.CommandList ) {
						seedCommand = node as CommandAction;
						if ( seedCommand == null )
							continue;

						if ( seedCommand.Guid == command ) {
							found = true;
							break;
						}
					}
				}
			}

			return found;
		}

		public static CommandAction CopySeedCommand( CommandAction command, CommandList commandList ) {
			if ( command == null )
				return null;

			CommandAction newCommand = command;
			// The clone gets a new Guid, is parented to commandList and is marked for saving.
			newCommand = command.CloneEnsureSave( null ) as CommandAction;
			newCommand.Guid = System.Guid.NewGuid();
			newCommand.Parent = commandList;
			newCommand.Save = true;

			return newCommand;
		}

		public static Guid AssignedGuid( ControlProgrammable control, uint bandValue ) {
			return control.RoleProgramming.Command( bandValue );
		}

		public static Command FindCommand( Guid value, CommandList commandList ) {
			Command command = null;

			// Returns null for Guid.Empty or when neither the given list nor the current seed's
			// list holds the Guid; if both hold it, the given list's command is returned.
			if ( System.Guid.Empty != value ) {
				if ( null != commandList ) {
					command = commandList.GetCommand( value );
				}

				// if not found, must be a pre-defined command so look at current seed
				if ( null == command ) {
					Seeds seeds = Seeds.Instance;
					if ( null != seeds ) {
						Seed seed = seeds.CurSeed;
						if ( null != seed ) {
							CommandList seedCommandList = seed.CommandList;
							if ( null != seedCommandList ) {
								command = seedCommandList.GetCommand( value );
							}
						}
					}
				}
			}

			return command;
		}

		public static void EnsureSave( Base element ) {
			element.Save = true;
			// Marks every ancestor up to the root, not only the element itself.
			for ( Base parent = element.Parent; parent != null; parent = parent.Parent ) {
				parent.Save = true;
			}
		}

		public static void AssignButtonCommand( ControlButton button, Guid commandGuid ) {
			bool guidAssigned = false; // inidicates it assigned an existing non-default band with the command guid
			bool defaultBandFound = false;

			Bands bands = button.FindChildRecursive( Bands.StaticTag ) as Bands;
			if ( bands == null )
				bands = new Bands( button );
			// Every band with Value 1 gets the Guid, while band 0 is only noted. For example, a
			// button with only band 0 gets a new band 1, and a button with no Bands gets both.
			foreach ( Base node in bands ) {
				Band band = node as Band;
				if ( band == null )
					continue;

				if ( band.Value == 1 ) { // Band 1 (aka physical designation)
					band.Command = commandGuid;
					guidAssigned = true;
				} else if ( band.Value == 0 ) { // Band 0 (aka virtual designation)
					defaultBandFound = true;
				}
			}

			// The new band 0 sets only its own Save flag, while the new band 1 goes through
			// EnsureSave.
			if ( !defaultBandFound ) {
				Band newBand = new Band( bands );
				newBand.Value = 0;		// virtual default band
				newBand.Save = true;

				defaultBandFound = true;
			}

			if ( !guidAssigned ) {
				Band newBand = new Band( bands );
				newBand.Value = 1;		// physical assignment band
				newBand.Command = commandGuid;
				EnsureSave( newBand );

				guidAssigned = true;
			}

			// Explicity indicate button as physically programmed
			if ( guidAssigned ) {
				button.RoleType = PersistRole.EnumRoleType.PHYSICAL;
			}
		}
	}
}
