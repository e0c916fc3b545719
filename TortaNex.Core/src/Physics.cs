/*
 * Static unit constants and pure shot-math helpers. They turn tracked ball velocities and
 * positions, in inches and inches per second, into launch angle, direction, speed in mph and spin
 * figures, and map a speed with direction and launch angles back to a screen crossing point. No
 * method keeps state; each result depends only on its arguments and the constants here.
 */
using System;

namespace TortaNex.Core
{
    public static class Physics
    {
        public const float RadiansToDegrees = 57.2958f;
        public const double DegreesToRadians = 0.017453299835324287;
        /// <summary>
        /// 86,400 seconds; MillisecondsInADay is 86,400,000.
        /// </summary>
        public const long SecondsInADay = 60L * 60L * 24L;
        public const long MillisecondsInADay = SecondsInADay * 1000L;
        public const float InchesPerSecondToMilesPerHour = 0.0568182f; // in/s * 1hr/3600s * 1mile/63360in = 0.0568182 mph
        public const float MilesPerHourToInchesPerSecond = 17.6f; // mph * 63360 in/mile * 1hr/3600s
        /// <summary>
        /// Stored as a negative value, so formulas below that subtract 2·G·y or divide by −G add a
        /// positive term.
        /// </summary>
        public const double GravityInInchesPerSecond = -386.088791165; // m/s^2 * 39.3700787402 in/m
        private const float GolfBallRadiusInInches = 0.8399f; // Actual ball size is 1.680 inches. Radius is half.

        /*************************************************/
        /*** DO NOT TOUCH THE FOLLOWING                 **/
        /*** BOTH LAUNCH MONITOR AND SIMULATOR RELY ON   */
        /*** THESE CALCULATIONS EXACTLY TO MAKE SURE    **/
        /*** THAT THE SHOT DATA IS CALCULATED THE SAME. **/
        /*** IF YOU CHANGE THESE, YOU'RE GOING TO       **/
        /*** BREAK THE SYSTEM!!                         **/
        /*************************************************/

        public static double GetLaunchAngle(double velocityX, double velocityY, double velocityZ, double positionY)
        {
            // reject noise when ball has no movement
            if (velocityX == 0 && velocityY == 0 && velocityZ == 0)
            {
                // A zero velocity vector yields a launch angle of exactly 0.
                return 0;
            }

            double yPos = positionY; // in inches.

            if (yPos < GolfBallRadiusInInches)
            {
                // A ball below radius height that is not rising by more than 0.1 in/s is treated
                // as flat and gets 0°.
                if (velocityY <= 0.1)
                {
                    return 0;
                }

                yPos = GolfBallRadiusInInches; // keep ball on ground.
            }

            // Squares velocityY and adds 2·386.09·yPos. For vy = 100 in/s and yPos = 0.8399 this
            // is sqrt(10000 + 648.6) ≈ 103.19. Squaring drops the sign of velocityY, so the angle
            // returned is never negative.
            double vertVelAtCenter = Math.Sqrt((velocityY * velocityY) - (2 * GravityInInchesPerSecond * (yPos)));
            double horizVel = Math.Sqrt((velocityX * velocityX) + (velocityZ * velocityZ));

            // For example, with vertical 103.19 and horizontal 1000 in/s, atan(0.10319) × 57.2958
            // ≈ 5.89°. A zero horizontal speed with vertical speed present gives 90°.
            return Math.Atan(vertVelAtCenter / horizVel) * RadiansToDegrees;
        }

        public static bool CheckIfThrownBall(double velocityX, double velocityY, double velocityZ, double positionY, double teeToScreenInInches)
        {
            // reject noise when ball has no movement
            if (velocityX == 0 && velocityY == 0 && velocityZ == 0)
            {
                // A zero velocity vector is never reported as thrown. Beyond this check, velocityX
                // plays no part.
                return false;
            }

            double yPos = positionY; // in inches.

            if (yPos < GolfBallRadiusInInches)
            {
                yPos = GolfBallRadiusInInches; // keep ball on ground.
            }

            double vertVelAtCenter = Math.Sqrt((velocityY * velocityY) - (2 * GravityInInchesPerSecond * (yPos)));

            // Dividing by −G makes the denominator positive. With vy = 100 and yPos at ball
            // radius, (103.19 − 100) / 386.09 ≈ 0.00826 s.
            double timeToScreen = (vertVelAtCenter - velocityY) / -GravityInInchesPerSecond;

            double screenDistance = (timeToScreen * velocityZ);

            // The distance must fall within teeToScreen ± 24 inches. For a 120-inch setup,
            // anything outside 96 to 144 inches returns true.
            if (screenDistance > (teeToScreenInInches + 24) || screenDistance < (teeToScreenInInches - 24))
            {
                return true;
            }

            return false;
        }

        public static double GetSpinRateFromSpinValues(double backSpin, double sideSpin)
        {
            // Magnitude of the two spin components: 3000 back and 400 side gives sqrt(9,160,000) ≈
            // 3026.5.
            return Math.Sqrt(Math.Pow(backSpin, 2) + Math.Pow(sideSpin, 2));
        }

        public static double GetSpinAxisFromSpinValues(double backSpin, double sideSpin)
        {
            // Atan2 keeps the sign of sideSpin: 3000 back and 400 side gives about 7.6°, and −400
            // gives about −7.6°. Both zero gives 0.
            return Math.Atan2(sideSpin, backSpin) * RadiansToDegrees;
        }

        public static double GetBallSpeed(double velocityX, double velocityY, double velocityZ)
        {
            // Velocity magnitude in in/s converted to mph; 1760 in/s gives 100 mph.
            return Math.Sqrt(Math.Pow(velocityX, 2) + Math.Pow(velocityY, 2) + Math.Pow(velocityZ, 2)) * InchesPerSecondToMilesPerHour;
        }

        public static bool RecommendPuttDetected(float ballSpeed, float velocityY, float screenCollisionY)
        {
            // Math.Round rounds half to even, so a screenCollisionY of 2.5 rounds to 2 and passes
            // while 2.6 rounds to 3 and fails. A velocityY between −0.5 and 0.5 inclusive counts
            // as 0.
            return ballSpeed < 25 && Math.Round(velocityY, 0) == 0 && Math.Round(screenCollisionY, 0) <= 2;
        }

        public static double GetBallDirection(double screenPlaneX, double teePlaneX, double distanceBetweenFrames)
        {
            // For example, a screen X of 10, a tee X of 0 and 100 between frames gives atan(0.1) ≈
            // 5.71°. A zero distanceBetweenFrames gives ±90°, or NaN when the two X values are
            // equal.
            return Math.Atan((screenPlaneX - teePlaneX) / distanceBetweenFrames) * RadiansToDegrees;
        }

        // Calculate our screen crossing point and vector from tee to screen crossing point
        // return (horizontalScreenOffset, verticalScreenOffset, lateralVelocity, vertVelocity, forwardVelocity)
        public static (double, double, double, double, double) CalculateScreenPositionAndVelocityForShot(double ballSpeedMph, double ballDirectionDegrees, double launchAngleDegrees, double teeToScreenDistanceInches, double simWidthInches)
        {
            // Converts mph to inches per second by multiplying by 17.6, so 100 mph gives 1760.
            double ballOverallVelocityFPS = ballSpeedMph * MilesPerHourToInchesPerSecond;
            double horizVelWithoutDir = ballOverallVelocityFPS * Math.Cos(launchAngleDegrees * Physics.DegreesToRadians);
            double horizVel = horizVelWithoutDir * Math.Cos(ballDirectionDegrees * Physics.DegreesToRadians);
            double horizOffset = horizVelWithoutDir * Math.Sin(ballDirectionDegrees * Physics.DegreesToRadians);
            double vertVel = horizVelWithoutDir * Math.Sin(launchAngleDegrees * Physics.DegreesToRadians);
            // Time for the forward component to cover the tee-to-screen distance.
            double timeToScreen = teeToScreenDistanceInches / horizVel;
            double bottomY = vertVel - (timeToScreen * Physics.GravityInInchesPerSecond);
            // Measured from the left edge: for a 120-inch width, a lateral velocity of 50 in/s and
            // 0.1 s, this gives 60 + 5 = 65 inches.
            double croppedXOffset = (simWidthInches * 0.5) + (horizOffset * timeToScreen);
            double middleY = ((vertVel + bottomY) / 2) * timeToScreen;

            return (croppedXOffset, middleY, horizOffset, bottomY, horizVel);
        }

        public static float CalcLinescanTrackValue(float val, bool x, float tracksWidth = 0)
        {
            // Divides by 100: a val of 250 gives 2.5.
            var realVal = val / 100f;

            // Our X axis is currently based in the center of the screen.
            if (x)
            {
                // For example, 250 with a 40-inch width gives 2.5 + 20 = 22.5. For Y, tracksWidth
                // is ignored.
                realVal += tracksWidth / 2f;
            }

            return realVal;
        }

        public static float CalcLinescanVelocityValue(float val)
        {
            // Converts mph to inches per second: 10 gives 176.
            return val * MilesPerHourToInchesPerSecond;
        }
    }
}
