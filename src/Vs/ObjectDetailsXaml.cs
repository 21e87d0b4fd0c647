/*
 * Provides the XAML markup for two object panels as string constants: a small clickable chip, and
 * a larger card with Script and Columns tabs, a Copy button and a resize grip. Each fragment
 * builds its root Grid by splicing the shared namespace declarations and crisp-text attributes
 * into the opening tag, so either string can be parsed on its own. Named parts such as IconTile,
 * IconPath, Schema, Name, KindBadge, Kind, Meta, Count and ScriptLines are empty in the markup, so
 * their text, brushes and geometry have to be set after it is loaded.
 */
namespace RalteRix.Vs
{
    // The grid that shows one object's structure: its script, and its columns with
    // a PK badge per primary key, the data type and required|optional.
    internal static class ObjectDetailsXaml
    {
        /// <summary>
        /// Declares the WPF presentation namespace as the default and binds the x prefix; without
        /// them a XAML parser would not recognize the elements, and no x:Name or x:Key in either
        /// fragment would resolve.
        /// </summary>
        const string Ns = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
            "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";

        // Crisp-text attributes for panels rendered through a DropShadowEffect: the effect supersamples
        // and resamples the render, which smears LCD subpixel AA. Shadow goes on its own sibling layer and
        // these force full ClearType on the text/icon layer.
        const string Crisp =
            "TextOptions.TextFormattingMode=\"Display\" TextOptions.TextRenderingMode=\"ClearType\" " +
            "TextOptions.TextHintingMode=\"Fixed\" UseLayoutRounding=\"True\" SnapsToDevicePixels=\"True\"";

        // The intellisense "details" chip — icon tile, dim schema prefix, bold object name, a short
        // kind badge and an extra text slot, styled as a compact pill with a chevron.
        public const string Chip = @"
<Grid " + Ns + @" " + Crisp + @" Margin=""6,2,10,10"" Cursor=""Hand"">
  <Border CornerRadius=""9"" Background=""White"">
    <Border.Effect><DropShadowEffect BlurRadius=""10"" ShadowDepth=""2"" Direction=""270"" Opacity=""0.14"" Color=""#1F1E1D""/></Border.Effect>
  </Border>
  <Border x:Name=""Face"" CornerRadius=""9"" Background=""White"" BorderBrush=""#E0DDD3"" BorderThickness=""1"" Padding=""5,4,9,4"">
    <Border.Style>
      <Style TargetType=""Border"">
        <Style.Triggers>
          <Trigger Property=""IsMouseOver"" Value=""True""><Setter Property=""Background"" Value=""#FAF9F5""/></Trigger>
        </Style.Triggers>
      </Style>
    </Border.Style>
    <StackPanel Orientation=""Horizontal"">
      <Border x:Name=""IconTile"" Width=""22"" Height=""22"" CornerRadius=""6"" Margin=""0,0,7,0"">
        <Path x:Name=""IconPath"" Width=""13"" Height=""13"" Stretch=""Uniform"" StrokeThickness=""1.6"" StrokeLineJoin=""Round"" StrokeStartLineCap=""Round"" StrokeEndLineCap=""Round""/>
      </Border>
      <TextBlock VerticalAlignment=""Center"" FontFamily=""Segoe UI"" FontSize=""12.5"">
        <Run x:Name=""Schema"" Foreground=""#A3A19A""/><Run x:Name=""Name"" Foreground=""#1F1E1D"" FontWeight=""SemiBold""/>
      </TextBlock>
      <Border x:Name=""KindBadge"" CornerRadius=""5"" Padding=""6,1,6,2"" Margin=""8,0,0,0"" VerticalAlignment=""Center"">
        <TextBlock x:Name=""Kind"" FontFamily=""Segoe UI"" FontSize=""9.5"" FontWeight=""Bold""/>
      </Border>
      <TextBlock x:Name=""Extra"" FontFamily=""Segoe UI"" Foreground=""#6E6C66"" FontSize=""11.5"" Margin=""8,0,0,0"" VerticalAlignment=""Center""/>
      <Path Data=""M0,0 L4,4 L0,8"" Stroke=""#A3A19A"" StrokeThickness=""1.5"" Margin=""9,1,0,0"" VerticalAlignment=""Center"" StrokeStartLineCap=""Round"" StrokeEndLineCap=""Round""/>
    </StackPanel>
  </Border>
</Grid>";

        /// <summary>
        /// Row items in the Summary list must expose Name, Type, Extra, Nullability, PkVisibility
        /// as a Visibility, and PillBack and PillFore as brushes. Type and Extra are bound OneWay
        /// because Run.Text binds TwoWay by default, and that fails against read-only properties.
        /// The selected tab takes its underline brush from the TabControl's Tag, so Tabs.Tag needs
        /// a brush or no underline appears. The Grip Thumb only raises drag events: the card's
        /// fixed 620 by 400 size changes only when handlers set Card's Width and Height, and
        /// MinWidth 360 and MinHeight 220 bound how small it can get.
        /// </summary>
        public const string Card = @"
<Grid " + Ns + @" " + Crisp + @" TextElement.FontFamily=""Segoe UI"">
  <Grid.Resources>
    <Style x:Key=""SlimThumb"" TargetType=""Thumb"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""Thumb"">
            <Border x:Name=""t"" CornerRadius=""4"" Background=""#CFCBC0"" Margin=""2""/>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""t"" Property=""Background"" Value=""#A3A19A""/></Trigger>
              <Trigger Property=""IsDragging"" Value=""True""><Setter TargetName=""t"" Property=""Background"" Value=""#6E6C66""/></Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <ControlTemplate x:Key=""VBar"" TargetType=""ScrollBar"">
      <Track x:Name=""PART_Track"" IsDirectionReversed=""True"" Width=""10"">
        <Track.Thumb><Thumb Style=""{StaticResource SlimThumb}""/></Track.Thumb>
      </Track>
    </ControlTemplate>
    <ControlTemplate x:Key=""HBar"" TargetType=""ScrollBar"">
      <Track x:Name=""PART_Track"" Height=""10"">
        <Track.Thumb><Thumb Style=""{StaticResource SlimThumb}""/></Track.Thumb>
      </Track>
    </ControlTemplate>
    <Style TargetType=""ScrollBar"">
      <Setter Property=""Template"" Value=""{StaticResource VBar}""/>
      <Setter Property=""Width"" Value=""10""/>
      <Setter Property=""MinWidth"" Value=""10""/>
      <Style.Triggers>
        <Trigger Property=""Orientation"" Value=""Horizontal"">
          <Setter Property=""Template"" Value=""{StaticResource HBar}""/>
          <Setter Property=""Width"" Value=""Auto""/>
          <Setter Property=""MinWidth"" Value=""0""/>
          <Setter Property=""Height"" Value=""10""/>
          <Setter Property=""MinHeight"" Value=""10""/>
        </Trigger>
      </Style.Triggers>
    </Style>
    <Style x:Key=""Flat"" TargetType=""Button"">
      <Setter Property=""Cursor"" Value=""Hand""/>
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""Button"">
            <Border x:Name=""b"" CornerRadius=""7"" Background=""Transparent"" Padding=""{TemplateBinding Padding}"">
              <ContentPresenter HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>
            </Border>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""b"" Property=""Background"" Value=""#F0EEE6""/></Trigger>
              <Trigger Property=""IsPressed"" Value=""True""><Setter TargetName=""b"" Property=""Background"" Value=""#E0DDD3""/></Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""TabControl"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""TabControl"">
            <DockPanel>
              <Border DockPanel.Dock=""Top"" BorderBrush=""#E0DDD3"" BorderThickness=""0,0,0,1"">
                <TabPanel IsItemsHost=""True""/>
              </Border>
              <ContentPresenter ContentSource=""SelectedContent"" Margin=""0,10,0,0""/>
            </DockPanel>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""TabItem"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""TabItem"">
            <Border x:Name=""b"" Padding=""2,7,2,7"" Margin=""0,0,18,-1"" Background=""Transparent"" BorderThickness=""0,0,0,2"" BorderBrush=""Transparent"" Cursor=""Hand"">
              <ContentPresenter x:Name=""cp"" ContentSource=""Header"" TextElement.Foreground=""#6E6C66"" TextElement.FontWeight=""SemiBold"" TextElement.FontSize=""12.5""/>
            </Border>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""cp"" Property=""TextElement.Foreground"" Value=""#3D3C38""/></Trigger>
              <Trigger Property=""IsSelected"" Value=""True"">
                <Setter TargetName=""b"" Property=""BorderBrush"" Value=""{Binding Tag, RelativeSource={RelativeSource AncestorType=TabControl}}""/>
                <Setter TargetName=""cp"" Property=""TextElement.Foreground"" Value=""#1F1E1D""/>
              </Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""GridViewColumnHeader"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""GridViewColumnHeader"">
            <Border Background=""#FAF9F5"" BorderBrush=""#E0DDD3"" BorderThickness=""0,0,0,1"" Padding=""10,7,10,7"">
              <TextBlock Text=""{TemplateBinding Content}"" Foreground=""#6E6C66"" FontSize=""10.5"" FontWeight=""Bold""/>
            </Border>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""ListViewItem"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""ListViewItem"">
            <Border x:Name=""row"" Background=""Transparent"" Padding=""0,4,0,4"" BorderBrush=""#F0EEE6"" BorderThickness=""0,0,0,1"">
              <GridViewRowPresenter/>
            </Border>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""row"" Property=""Background"" Value=""#FAF9F5""/></Trigger>
              <Trigger Property=""IsSelected"" Value=""True""><Setter TargetName=""row"" Property=""Background"" Value=""#F0EEE6""/></Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
  </Grid.Resources>

  <Grid x:Name=""Card"" Width=""620"" Height=""400"" MinWidth=""360"" MinHeight=""220"" Margin=""16,10,18,22"">
    <!-- shadow on its own empty layer, so no text is rendered through the effect -->
    <Border CornerRadius=""12"" Background=""White"">
      <Border.Effect><DropShadowEffect BlurRadius=""26"" ShadowDepth=""6"" Direction=""270"" Opacity=""0.16"" Color=""#1F1E1D""/></Border.Effect>
    </Border>
    <Border CornerRadius=""12"" Background=""White"" BorderBrush=""#E0DDD3"" BorderThickness=""1"">
      <DockPanel>
        <Border x:Name=""Accent"" DockPanel.Dock=""Top"" Height=""3"" CornerRadius=""12,12,0,0""/>

        <!-- header -->
        <DockPanel DockPanel.Dock=""Top"" Margin=""16,13,10,4"">
          <Button x:Name=""Close"" DockPanel.Dock=""Right"" Style=""{StaticResource Flat}"" Width=""28"" Height=""28"" Padding=""0"" ToolTip=""Close (Esc)"" VerticalAlignment=""Top"">
            <Path Data=""M0,0 L9,9 M9,0 L0,9"" Stroke=""#6E6C66"" StrokeThickness=""1.6"" StrokeStartLineCap=""Round"" StrokeEndLineCap=""Round""/>
          </Button>
          <Border x:Name=""IconTile"" DockPanel.Dock=""Left"" Width=""40"" Height=""40"" CornerRadius=""10"" Margin=""0,0,12,0"">
            <Path x:Name=""IconPath"" Width=""19"" Height=""19"" Stretch=""Uniform"" StrokeThickness=""1.7"" StrokeLineJoin=""Round"" StrokeStartLineCap=""Round"" StrokeEndLineCap=""Round""/>
          </Border>
          <StackPanel VerticalAlignment=""Center"">
            <StackPanel Orientation=""Horizontal"">
              <TextBlock FontSize=""16"" VerticalAlignment=""Center"">
                <Run x:Name=""Schema"" Foreground=""#A3A19A""/><Run x:Name=""Name"" Foreground=""#1F1E1D"" FontWeight=""SemiBold""/>
              </TextBlock>
              <Border x:Name=""KindBadge"" CornerRadius=""6"" Padding=""7,2,7,2"" Margin=""10,2,0,0"" VerticalAlignment=""Center"">
                <TextBlock x:Name=""Kind"" FontSize=""10"" FontWeight=""Bold""/>
              </Border>
            </StackPanel>
            <TextBlock x:Name=""Meta"" Foreground=""#6E6C66"" FontSize=""12"" Margin=""0,3,0,0""/>
          </StackPanel>
        </DockPanel>

        <!-- footer: resize grip -->
        <Grid DockPanel.Dock=""Bottom"" Height=""16"">
          <Thumb x:Name=""Grip"" Width=""16"" Height=""16"" HorizontalAlignment=""Right"" Cursor=""SizeNWSE"" Margin=""0,0,2,0"">
            <Thumb.Template>
              <ControlTemplate TargetType=""Thumb"">
                <Canvas Background=""Transparent"">
                  <Ellipse Canvas.Left=""10"" Canvas.Top=""9"" Width=""2.5"" Height=""2.5"" Fill=""#CFCBC0""/>
                  <Ellipse Canvas.Left=""6"" Canvas.Top=""9"" Width=""2.5"" Height=""2.5"" Fill=""#CFCBC0""/>
                  <Ellipse Canvas.Left=""10"" Canvas.Top=""5"" Width=""2.5"" Height=""2.5"" Fill=""#CFCBC0""/>
                </Canvas>
              </ControlTemplate>
            </Thumb.Template>
          </Thumb>
        </Grid>

        <!-- tabs + copy -->
        <Grid Margin=""16,2,16,0"">
          <TabControl x:Name=""Tabs"">
            <TabItem x:Name=""ScriptTab"" Header=""Script"">
              <Border CornerRadius=""8"" Background=""#FAF9F5"" BorderBrush=""#EAE7DF"" BorderThickness=""1"" Padding=""0,8,0,4"">
                <ScrollViewer x:Name=""ScriptScroll"" HorizontalScrollBarVisibility=""Auto"" VerticalScrollBarVisibility=""Auto"">
                  <StackPanel x:Name=""ScriptLines"" Margin=""0,0,12,0""/>
                </ScrollViewer>
              </Border>
            </TabItem>
            <TabItem x:Name=""SummaryTab"">
              <TabItem.Header>
                <StackPanel Orientation=""Horizontal"">
                  <TextBlock Text=""Columns""/>
                  <Border x:Name=""CountPill"" CornerRadius=""8"" Background=""#F0EEE6"" Padding=""6,0,6,1"" Margin=""6,0,0,0"" VerticalAlignment=""Center"">
                    <TextBlock x:Name=""Count"" FontSize=""10.5"" Foreground=""#57554F""/>
                  </Border>
                </StackPanel>
              </TabItem.Header>
              <ListView x:Name=""Summary"" BorderThickness=""0"" Background=""White"">
                <ListView.View>
                  <GridView>
                    <GridViewColumn Header=""COLUMN"" Width=""240"">
                      <GridViewColumn.CellTemplate>
                        <DataTemplate>
                          <StackPanel Orientation=""Horizontal"">
                            <Border Width=""28"">
                              <Border CornerRadius=""4"" Background=""#FBF1DE"" Padding=""4,0,4,1"" HorizontalAlignment=""Left"" Visibility=""{Binding PkVisibility}"">
                                <TextBlock Text=""PK"" FontSize=""9"" FontWeight=""Bold"" Foreground=""#9A6200""/>
                              </Border>
                            </Border>
                            <TextBlock Text=""{Binding Name}"" Foreground=""#1F1E1D"" FontSize=""12.5""/>
                          </StackPanel>
                        </DataTemplate>
                      </GridViewColumn.CellTemplate>
                    </GridViewColumn>
                    <GridViewColumn Header=""DATA TYPE"" Width=""170"">
                      <GridViewColumn.CellTemplate>
                        <DataTemplate>
                          <TextBlock Foreground=""#8F4127"" FontFamily=""Cascadia Mono, Consolas"" FontSize=""12"">
                            <Run Text=""{Binding Type, Mode=OneWay}""/><Run Text=""{Binding Extra, Mode=OneWay}"" Foreground=""#A3A19A""/>
                          </TextBlock>
                        </DataTemplate>
                      </GridViewColumn.CellTemplate>
                    </GridViewColumn>
                    <GridViewColumn Header=""NULLABILITY"" Width=""120"">
                      <GridViewColumn.CellTemplate>
                        <DataTemplate>
                          <Border CornerRadius=""9"" Padding=""8,1,8,2"" HorizontalAlignment=""Left"" Background=""{Binding PillBack}"">
                            <TextBlock Text=""{Binding Nullability}"" Foreground=""{Binding PillFore}"" FontSize=""10.5"" FontWeight=""SemiBold""/>
                          </Border>
                        </DataTemplate>
                      </GridViewColumn.CellTemplate>
                    </GridViewColumn>
                  </GridView>
                </ListView.View>
              </ListView>
            </TabItem>
          </TabControl>
          <Button x:Name=""Copy"" Style=""{StaticResource Flat}"" HorizontalAlignment=""Right"" VerticalAlignment=""Top"" Padding=""10,5,10,5"" Margin=""0,1,0,0"" ToolTip=""Copy to clipboard"">
            <StackPanel Orientation=""Horizontal"">
              <Path x:Name=""CopyIcon"" Data=""M4,4 H11 V13 H4 Z M1.5,10 V1.5 H8.5"" StrokeThickness=""1.4"" StrokeLineJoin=""Round"" Width=""12"" Height=""13"" Stretch=""Uniform"" Margin=""0,0,6,0"" VerticalAlignment=""Center""/>
              <TextBlock x:Name=""CopyText"" Text=""Copy"" FontWeight=""SemiBold"" FontSize=""12.5"" VerticalAlignment=""Center""/>
            </StackPanel>
          </Button>
        </Grid>
      </DockPanel>
    </Border>
  </Grid>
</Grid>";
    }
}
