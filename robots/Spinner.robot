<robot name="Spinner" version="1.0" author="BattleBots" email="" file="Spinner.cs"/>
