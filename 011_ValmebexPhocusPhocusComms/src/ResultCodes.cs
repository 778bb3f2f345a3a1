using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Valmebex.Phocus.PhocusComms {
	/// <summary>
	/// The numbers are grouped by range rather than listed in order: 100s are link-level errors,
	/// 150s are receive-side errors, 200s are command replies, 300s are button events and 990s are
	/// errors raised on the PC. Each member has an explicit value, so reordering the members is
	/// harmless, but renumbering one changes the code it stands for.
	/// </summary>
	public enum ResultCodes {
		/// <summary>
		/// Zero is the default of any unassigned ResultCodes field or array element, so a result
		/// that was never set reads as UNDEFINED_ERROR rather than OK.
		/// </summary>
		UNDEFINED_ERROR						= 0,
		/// <summary>
		/// This is the only success value. Every other member, including the button events, is
		/// something other than OK.
		/// </summary>
		OK 									= 200,// "OK" = 200: the command has been successfully executed.
		SYNTAX_ERROR 						= 201,// "SYNTAX ERROR" = 201: syntax error of the user command.
		OVERFLOW_ERROR 						= 202,// "OVERFLOW ERROR" = 202: the length of the command exceeded the buffer length of the user command analyzer.
		FAILURE 							= 203,// "FAILURE" = 203: the command execution is failed.
		PARAM_OMITTED 						= 204,// "PARAM OMITTED" = 204: the command requires parameter(s), and needed parameter(s) is(are) omitted.
		PARAM_BAD 							= 205,// "PARAM BAD" = 205: the command requires parameter(s), and invalid parameter(s) is(are) inputted.
		TIMEOUT 							= 210,// "TIMEOUT" = 210: it is timed out during future user inputs.
		EXIT 								= 211,// "EXIT" = 211: the user command mode is exited to the diag mode.
		WAITING_FOR_DATA 					= 212,// "WAITING DATA" = 212: waiting for the file data to be downloaded to the target.
		NO_LOG 								= 213,// "NO LOG" = 213: the device does not contain any log item.
		NOT_SUPPORTED 						= 214,// "NOT SUPPORTED" = 214: the command is not supported in the current mode.
		UNKNOWN_COMMAND 					= 220,// "UNKNOWN COMMAND" = 220: unknown user command.
		TERMINAL_TIMEOUT 					= 221,// "TERMINAL TIMEOUT" = 221: The target(TCLM3) expects that PC terminal is dead, and escape from remote mode.
		USER_CANCELLED 						= 222,// "USER CANCELLED" = 222: PC terminal user sent esc character, or sent enough number of useless data so that activate remote mode.
		MEMORY_FULL 						= 230,// "MEMORY FULL" = 230: The target doesn't have enough memory capacity to store received file.
		/// <summary>
		/// The names the program's Device layer uses for the command replies of the readback. OK and
		/// NO DATA share their values with OK and NO_LOG.
		/// </summary>
		PHSCMD_ERR_OK						= OK,
		PHSCMD_ERR_NO_DATA					= NO_LOG,
		PHSCMD_ERR_END_LOG					= 215,// "END LOG" = 215: the last log record has already been read.
		PHSCMD_ERR_ROP_RKEY					= 216,// "ROP RKEY" = 216: the remote operation was refused (radio key).
		COM_BAD_CRC 						= 100,// "BAD CRC" - the received packet contained an invalid CRC value
		COM_UNKNOWN_COMMAND					= 101,// "UNKNOWN COMMAND" - could not perform the requested command
		COM_BAD_LENGTH 						= 102,// "BAD LENGTH" (overflow) the received packet exceeds the maximum length
		COM_TIMEOUT 						= 103,// "TIMEOUT" didn't receive a second character within the timeout period
		COM_BAD_DATA 						= 104,// "BAD DATA" - a value for a parameter was outside the acceptable range
		COM_COMMAND_FAILED 					= 105,// "COMMAND FAILED" - the requested command failed
		COM_NOT_ALLOWED 					= 106,// "NOT ALLOWED" - the requested command is not available in the current mode
		COM_BAD_RESPONSE 					= 107,// "BAD RESPONSE" (internal) - command response has length zero
		COM_NOT_SUPPORTED 					= 108,// "NOT SUPPORTED" - the requested command is not supported by this firmware
		COM_NO_LOG 							= 109,// "NO LOG" - the log is empty (a log command contained a selector that matches no log)
		/// <summary>
		/// The 150 block runs parallel to the 100 block: 150, 152, 153 and 154 share their last
		/// digit with 100, 102, 103 and 104.
		/// </summary>
		RX_BAD_CRC							= 150,// Bad CRC from Terminal
		RX_UNKNOWN_RESPONSE					= 151,// Expected a response from the target, but got something else which we don't recognize
		RX_BAD_LENGTH						= 152,// The packet was too long coming back in
		RX_TIMEOUT							= 153,// Didn't receive a response within the timeout period
		RX_BAD_DATA							= 154,// The response didn't have the proper data in it
		RX_WAKEUP_FAILED					= 155,// Didn't successfully wake up the comms
		/// <summary>
		/// In the button codes the tens digit picks the button (0 is START, 1 is STOP) and the
		/// units digit picks the event (0 front edge, 1 momentary press, 2 hold down, 3 release).
		/// For example, 312 is STOP held down.
		/// </summary>
		START_FRONT_EDGE 					= 300,// "START - FRONT EDGE"
		START_MOM_PRESS						= 301,// "START - MOMENTARY PRESS"
		START_HOLD_DOWN						= 302,// "START - HOLD DOWN"
		START_RELEASE						= 303,// "START - RELEASE"
		STOP_FRONT_EDGE						= 310,// "STOP - FRONT EDGE"
		STOP_MOM_PRESS						= 311,// "STOP - MOMENTARY PRESS"
		STOP_HOLD_DOWN						= 312,// "STOP - HOLD DOWN"
		STOP_RELEASE						= 313,// "STOP - RELEASE"
		/// <summary>
		/// The 994 to 999 codes are raised on the PC side, not by the unit.
		/// </summary>
		PC_MALFORMED_RESPONSE				= 994,// The FS-TCLM3 responded with something that I couldn't understand
		PC_UNKNOWN_RESULT_CODE				= 995,// Got a correct response, but an unrecognized result code
		PC_COMMS_NOT_RESPONDING				= 996,// FSTT7 driver is running, but it didn't respond to our request to start a session
		PC_COMMS_NOT_FOUND					= 997,// Couldn't find the usb port for the device
		PC_USER_CANCELLED					= 998,// The user clicked cancel
		PC_FAILURE							= 999,// Unknown error.  Didn't get error code on a failure response.
	}
}
