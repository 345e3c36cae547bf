/*
 * Vehicle kinds numbered 0 to 3, with walk after airship.
 */
namespace RGSS_XNA {
public enum VehicleType {boat, ship, airship, walk}
}
